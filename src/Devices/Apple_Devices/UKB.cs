namespace A;

internal sealed class UKB
{
	internal static QAB I(object value)
	{
		return (QAB)value;
	}
}
