namespace A;

internal sealed class KFB
{
	internal static UAB I(object value)
	{
		return (UAB)value;
	}
}
