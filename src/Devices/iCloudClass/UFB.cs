namespace A;

internal sealed class UFB
{
	internal static DTB I(object value)
	{
		return (DTB)value;
	}
}
