using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A;

[ComImport]
[Guid("15EE7C04-E5D4-4F93-BB3B-AE2016BC26BC")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface STB
{
 [MethodImpl(MethodImplOptions.PreserveSig)]
void VL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void OL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void PL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void SL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void XL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void NL(long I, long Z);
 [MethodImpl(MethodImplOptions.PreserveSig)]
void IL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void JL();
 [MethodImpl(MethodImplOptions.PreserveSig)]
void AL(uint I);
 [MethodImpl(MethodImplOptions.PreserveSig)]
void TL(uint I, uint Z, string DL);
}
