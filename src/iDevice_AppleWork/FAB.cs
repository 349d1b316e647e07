using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("977F1B65-90B8-4859-B63F-5D9E4B71E7BD")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface FAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(int I, int Z);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int DL(ref IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int LL(IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int WL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int QL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int BL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int VL();
}
