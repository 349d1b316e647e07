using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("0E76CA69-B351-46D5-BA6F-6C78226F8D86")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface KAB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
int I(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int Z(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int DL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
int LL(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int WL(string I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
int QL();
}
