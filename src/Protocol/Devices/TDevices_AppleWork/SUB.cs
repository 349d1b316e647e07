namespace A;

internal sealed class SUB
{
	internal static string I(object value)
	{
		return value as string;
	}
}
