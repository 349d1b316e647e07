using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("B5F88769-0BBA-4E5C-84F3-4E04883F3DD5")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface UAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
string I();
 [MethodImpl(MethodImplOptions.PreserveSig)]
string Z();
 [MethodImpl(MethodImplOptions.PreserveSig)]
string DL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
string LL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
ulong WL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int QL(ref IntPtr I);
}
