using Microsoft.Office.Interop.Excel;

using LorvoNo.Infrastructure.Utils;

sealed class ExcelApplicationPool : ObjectPool<Application>
{
	private ExcelApplicationPool()
		: base(
		GetDefault(typeof(ExcelApplicationPool), Setting_InitialCapacity, 0),
		LicenseChecker.GetInstance().IsLicensed() ? GetDefault(typeof(ExcelApplicationPool), Setting_MaxCapacity, 10 )
		: 1
		) { }
	
	public static readonly ExcelApplicationPool Instance = new ExcelApplicationPool();

	/// <summary>
	/// Keeps the pool from being built before its first use: without a static constructor Mono may
	/// build it as soon as a method that names it is compiled.
	/// </summary>
	static ExcelApplicationPool() { }

	protected override Application Create()
	{
		return ExcelAutomation.StartApplication().GetApplication();
	}

	protected override bool Validate(Application item)
	{
		// An instance that cannot be made visible is counted as invalid.
		return item != null && ExcelAutomation.TrySetVisible(item);
	}
}
