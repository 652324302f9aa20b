using System.Text;

/// <summary>
/// A1 reference texts for the spreadsheet engines; columns and rows are 1-based.
/// </summary>
internal class CellReferenceFormatter
{
	/// <summary>
	/// Column 3, row 1, both absolute, gives "$C$1"; column 28 is "AB".
	/// </summary>
	internal static string FormatReference(int column, int row, bool absoluteColumn, bool absoluteRow)
	{
		StringBuilder reference = new StringBuilder();
		for (int n = column; n > 0; n = (n - 1) / 26)
			reference.Insert(0, (char)('A' + (n - 1) % 26));

		if (absoluteColumn)
			reference.Insert(0, '$');
		if (absoluteRow)
			reference.Append('$');
		return reference.Append(row).ToString();
	}

	internal static string JoinRange(string first, string last)
	{
		return first + ":" + last;
	}

	/// <summary>
	/// Gives the first area of a print area without its sheet name, so "'Q 1'!$A$1:$D$9,'Q 1'!$F$1"
	/// gives "$A$1:$D$9". Null or empty text gives null.
	/// </summary>
	internal static string NormalizeReference(string printArea)
	{
		if (string.IsNullOrEmpty(printArea))
			return null;

		bool quoted = false;
		int start = 0;
		int end = printArea.Length;
		for (int i = 0; i < end; i++)
		{
			// Quoted sheet names may hold '!' and ',' of their own.
			if (printArea[i] == '\'')
				quoted = !quoted;
			else if (!quoted && printArea[i] == '!')
				start = i + 1;
			else if (!quoted && printArea[i] == ',')
				end = i;
		}

		return printArea.Substring(start, end - start).Trim();
	}
}
