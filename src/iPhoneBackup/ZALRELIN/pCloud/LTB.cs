using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("B5F88769-0BBA-4E5C-84F3-4E04883F3DD5")]
[ComImport]
public interface LTB
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int I();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	string Z();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	string DL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	ulong LL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	string WL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int QL();
}
