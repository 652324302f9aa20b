/*
 * Deletes a file at a given path when it exists. Null paths are ignored, and any exception from
 * the check or the delete is logged as a warning instead of thrown.
 */
using System;
using System.IO;

using log4net;

static class TempFileCleaner
{
	private static readonly ILog log = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

	internal static void DeleteFileIfExists(string path)
	{
		try
		{
			if (path != null && System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
		}
		catch (Exception ex)
		{
			if (log.IsWarnEnabled)
				log.Warn("Во время удаления файла исходяшего от модуля построения отчетов возникло исключение: " + path, ex );
		}
	}
}
