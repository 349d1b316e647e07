using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("C45A9663-14F9-447D-8983-8390F1517601")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface EAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I(IntPtr I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int DL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int LL(ref IntPtr I);
}
