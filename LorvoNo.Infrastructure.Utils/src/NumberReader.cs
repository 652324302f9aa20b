/*
 * Declares only private static state: a BinaryReader, two byte arrays, a short counter, a flag and
 * an int-to-string dictionary sized for 488 entries.
 */
using System.IO;
using System.Collections.Generic;
using LorvoNo.Infrastructure.Utils; 
using LorvoNo.Infrastructure.Utils.Formatters;
namespace LorvoNo.Infrastructure.Utils
{
	static class NumberReader
	{
		static BinaryReader reader;
		private static readonly Dictionary<int, string> Keywords = new Dictionary<int, string>(488);
		static byte[] buffer;
		static short count;
		static bool alt;
		static byte[] squeezeCodes;
		
		
	}
}
