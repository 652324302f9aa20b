/*
 * Validates the license once, in the static constructor, through the component-model
 * LicenseManager and the provider named in the attribute. The result is kept in one shared
 * instance that answers all license queries. The same constructor also loads the header text and
 * message strings from StringTable.
 */
using System.Text;
using System.ComponentModel;

[LicenseProvider(typeof(SpreadsheetLicenseProvider))]
internal class LicenseChecker
{
    internal static readonly string FooterText;
    internal static readonly string LicenseMessage;

    private static readonly LicenseChecker _protectionProvider;

    private readonly SpreadsheetLicenseProvider.ValidLicense _provider;

    static LicenseChecker()
    {
        FooterText = StringTable.GetString(-670002947);
        LicenseMessage = StringTable.GetString(-670003029);

        // LicenseManager.Validate throws LicenseException when no license is granted, and a throw
        // in a static constructor makes the type unusable. A license of any other type leaves
        // _provider null, so IsLicensed and IsTrialLicense return false.
        License license = LicenseManager.Validate(typeof(LicenseChecker), new LicenseChecker());
        _protectionProvider = new LicenseChecker(license as SpreadsheetLicenseProvider.ValidLicense);
    }

    internal LicenseChecker()
    {
    }

    private LicenseChecker(SpreadsheetLicenseProvider.ValidLicense provider)
    {
        _provider = provider;
    }

    internal static LicenseChecker GetInstance()
    {
        return _protectionProvider;
    }

    internal bool IsLicensed()
    {
        return _provider != null && _provider.IsWebEnabled();
    }

    internal bool IsTrialLicense()
    {
        return _provider != null && _provider.IsTrialEnabled();
    }

    internal bool IsLicenseInvalid()
    {
        return _provider == null || _provider.IsExportEnabled();
    }
}
