using System;
using System.IO;
using Microsoft.Win32;

/// <summary>
/// Points the UNO bootstrap at the office program folder that the office setup records in the
/// registry. Where nothing is recorded, the environment is left as it is.
/// </summary>
internal static class RegistryEnvironment
{
	private const string InstallPathKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\OpenOffice.org\UNO\InstallPath";

	internal static void ApplyRegistryEnvironment()
	{
		string programPath = Registry.GetValue(InstallPathKey, null, null) as string;
		if (string.IsNullOrEmpty(programPath))
			return;

		Environment.SetEnvironmentVariable("UNO_PATH", programPath);
		Environment.SetEnvironmentVariable("PATH", programPath + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
	}
}
