using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("E1297AA7-873E-4FD9-AA6C-16CEF399BA6C")]
public interface DTB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(int I, ref IntPtr Z);
}
