using ZALRELIN.Device;

namespace A;

public interface BAB
{
	YIB[] QL { get; }
	void WL(SyncCompletedHandler I, object Z);

	VAB I(SyncCompletedHandler I, object Z, string DL, string LL);

	VAB Z(SyncCompletedHandler I, object Z);

	VAB DL(YIB I, SyncCompletedHandler Z, object DL);

	VAB LL(YIB I, SyncCompletedHandler Z, object DL);
}
