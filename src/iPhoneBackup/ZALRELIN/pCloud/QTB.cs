using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("AF13C1BE-4C96-4BF8-BD78-A056386BB96A")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface QTB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I(string I, string Z);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int DL();
}
