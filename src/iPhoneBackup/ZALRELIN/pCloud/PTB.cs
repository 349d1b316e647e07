using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("364428C5-6795-4D97-AC3B-E60FD899B76E")]
[ComImport]
public interface PTB
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int EL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int KL();
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int FL(uint I);
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void UL(uint I);
}
