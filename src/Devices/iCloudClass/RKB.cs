using System.Data;

namespace A;

internal sealed class RKB
{
	internal static DataRow I(object value)
	{
		return (DataRow)value;
	}
}
