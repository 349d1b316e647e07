using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("5E017160-8747-4969-AB88-FF2CD8799F25")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface BTB
{
[MethodImpl(MethodImplOptions.PreserveSig)]
int I(string I);
[MethodImpl(MethodImplOptions.PreserveSig)]
int Z(string I);
[MethodImpl(MethodImplOptions.PreserveSig)]
int DL(IntPtr I);
[MethodImpl(MethodImplOptions.PreserveSig)]
int LL();
[MethodImpl(MethodImplOptions.PreserveSig)]
int WL();
[MethodImpl(MethodImplOptions.PreserveSig)]
int QL();
[MethodImpl(MethodImplOptions.PreserveSig)]
int BL();
}
