using ZALRELIN.Device;

namespace A;

internal sealed class KUB
{
	internal static SyncItemCompletedHandler I(object value)
	{
		return value as SyncItemCompletedHandler;
	}
}
