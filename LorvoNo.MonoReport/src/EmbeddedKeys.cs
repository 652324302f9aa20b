using System;
using System.Text;

/// <summary>
/// Key material for the licence reader. The licence IV is not in these files, and no key is made
/// for it, so KeyBytes stays null.
/// </summary>
internal static class EmbeddedKeys
{
	internal static readonly Encoding AsciiEncoding = Encoding.ASCII;

	internal static readonly byte[] KeyBytes = null;

	/// <summary>
	/// Keys are kept as base64 text, as SpreadsheetLicenseProvider keeps its own.
	/// </summary>
	internal static byte[] GetKeyBytes(string key)
	{
		return Convert.FromBase64String(key);
	}
}
