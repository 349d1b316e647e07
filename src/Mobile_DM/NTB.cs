using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("B8D4B782-0535-4DC7-91F6-DFE4E6C65BB1")]
[ComImport]
public interface NTB
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int WL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int QL(uint I);
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int BL(uint I, uint Z, string DL);
}
