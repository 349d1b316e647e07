namespace A;

internal sealed class GCB
{
	internal static CXP I(object value)
	{
		return value as CXP;
	}
}
