using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("DC6CF076-FD88-41C7-BF12-3D8F8B6C324A")]
[ComImport]
public interface OTB
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void HL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void ZL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void GL(uint I, string Z);
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void YL(uint I);
}
