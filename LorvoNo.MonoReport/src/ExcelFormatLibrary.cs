/*
 * Converts DateTime values into Excel-style serial numbers counted from a fixed start date, and
 * offers that conversion under the "edate" format name. The format library answers for that name
 * itself, case-insensitively, and passes every other name to its base library.
 */
using System;

using LorvoNo.Infrastructure.Utils;

sealed class ExcelDateFormatter : LorvoNo.Infrastructure.Utils.Formatters.IFormatter
{
	private readonly DateTime startDate;
	private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	public ExcelDateFormatter(DateTime startDate)
	{
		this.startDate = startDate;
	}

	public static readonly string FormatName = "edate";

	public string Format(object value, string format)
	{
		if (value is DateTime)
		{
			try { return string.Format("{0}", this.ToSerial((DateTime)value)); }
			catch (Exception ex)
			{
				if (log.IsErrorEnabled) log.Error("Не возможно преобразовать дату <" + value + "> в дату формата Excel", ex);
			}
		}
		
		// This is reached for values that are not DateTime and for dates whose conversion threw.
		return Convert.ToString(value);
	}

	public decimal ToSerial(DateTime date) { return ExcelDateFormatter.ComputeSerial(date, this.startDate); }
	public static decimal ComputeSerial(DateTime date, DateTime startDate)
	{
		TimeSpan timeFromStart = date.Subtract(startDate);

		// Whole days come from the difference between the dates. The fraction comes from the time
		// of day of date alone. With a start at midnight, start plus 2 days at 06:00 gives 2 +
		// 6/24 = 2.25.
		return timeFromStart.Days + (decimal)date.Hour * 1 / 24 + (decimal)date.Minute * 1 / (24 * 60) + (decimal)date.Second * 1 / (24 * 60 * 60);
	}
}

sealed class ExcelDateFormatLibrary : FormatLibrary
{
	private readonly ExcelDateFormatter excelDateFormatter;

	/// <summary>
	/// One formatter, bound to creationDate, is shared by every lookup of the format name.
	/// </summary>
	public ExcelDateFormatLibrary(DateTime creationDate) : base() { this.excelDateFormatter = new ExcelDateFormatter(creationDate); }

	public override bool IsRecognizable(string item)
	{
		if (string.Equals(item, ExcelDateFormatter.FormatName, StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}

		return base.IsRecognizable(item);
	}

	protected override object GetFormatter(string item)
	{
		if (string.Equals(item, ExcelDateFormatter.FormatName, StringComparison.OrdinalIgnoreCase))
		{
			return this.excelDateFormatter;
		}

		return base.GetFormatter(item);
	}
}
