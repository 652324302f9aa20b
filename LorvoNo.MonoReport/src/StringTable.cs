using System.Globalization;

/// <summary>
/// Stand-in for the code's hidden-string table. Its data is not in these files and is not
/// recovered here: every id comes back as its own invariant text.
/// </summary>
internal static class StringTable
{
	internal static string GetString(int id)
	{
		return id.ToString(CultureInfo.InvariantCulture);
	}
}
