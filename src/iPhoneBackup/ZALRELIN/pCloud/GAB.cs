using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("FC482112-7225-415C-9B8C-1C4AB045F4D7")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface GAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I(IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(byte[] I, int Z);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int DL(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int LL(ref IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int WL(ref IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int QL(ref IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int BL(ref IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int VL(ref IntPtr I);
}
