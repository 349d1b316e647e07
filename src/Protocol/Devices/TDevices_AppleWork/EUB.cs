namespace A;

internal sealed class EUB
{
	internal static DAP I(object value)
	{
		return value as DAP;
	}
}
