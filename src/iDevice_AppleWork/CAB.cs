using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("DAADC31C-3CC1-48CB-A621-6EAF63460458")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface CAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(int I, ref IntPtr Z);
}
