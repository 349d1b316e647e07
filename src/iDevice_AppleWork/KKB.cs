using ZALRELIN.Device;

namespace A;

internal sealed class KKB
{
	internal static SyncCompletedHandler I(object value)
	{
		return (SyncCompletedHandler)value;
	}
}
