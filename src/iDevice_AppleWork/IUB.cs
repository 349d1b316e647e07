namespace A;

internal sealed class IUB
{
	internal static string[] I(object value)
	{
		return (string[])value;
	}
}
