using System.Data.SQLite;

namespace A;

internal sealed class ZKB
{
	internal static SQLiteParameter[] I(int length)
	{
		return new SQLiteParameter[length];
	}
}
