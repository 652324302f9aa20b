using System;

namespace LorvoNo.Infrastructure.Utils
{
	/// <summary>
	/// Exception utils.
	/// </summary>
	public static class ExceptionUtil
	{
		/// <summary>
		/// Get message from exception object. 
		/// </summary>
		/// <param name="source">Source exception object.</param>
		/// <returns>Exception message.</returns>
		public static string GetMessageFrom(Exception source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			Exception cur = source;
			while (cur != null)
			{
				// The first exception in the inner chain whose message is not blank wins. If every
				// message is blank, the full ToString of the outer exception is returned.
				if (StringUtil.IsNullOrEmptyTrimmed(cur.Message))
					cur = cur.InnerException;
				else
					return cur.Message;
			}
			return source.ToString();
		}
	}
}
