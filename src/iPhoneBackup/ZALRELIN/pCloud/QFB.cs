namespace A;

internal sealed class QFB
{
	internal static QAB I(object value)
	{
		return value as QAB;
	}
}
