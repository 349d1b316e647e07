namespace A;

internal sealed class KCB
{
	internal static DNP I(object value)
	{
		return value as DNP;
	}
}
