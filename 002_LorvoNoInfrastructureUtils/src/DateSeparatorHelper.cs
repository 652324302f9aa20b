namespace LorvoNo.Infrastructure.Utils
{
	static class DateSeparatorHelper
	{
		/// <summary>
		/// The characters accepted between the parts of a date: slash, hyphen and dot.
		/// </summary>
		private static readonly char[] dateSeparators = new char[] { '/', '-', '.' };
	}
}
