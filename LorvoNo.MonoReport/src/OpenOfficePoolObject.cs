using LorvoNo.Infrastructure.Utils;
using unoidl.com.sun.star.frame;

/// <summary>
/// The desktop connection is opened when the holder is constructed. The pool validates it before
/// reuse because the connection can die.
/// </summary>
internal sealed class DesktopHolder
{
    private readonly XDesktop _desktop;

    internal DesktopHolder()
    {
        this._desktop = OfficeBridge.ConnectToDesktop();
    }

    public XDesktop GetDesktop()
    {
        return this._desktop;
    }
}

internal sealed class DesktopPool : ObjectPool<DesktopHolder>
{
    /// <summary>
    /// Initial capacity defaults to 0. The maximum defaults to 10 when licensed, and otherwise is
    /// fixed at 1, which allows a single desktop connection.
    /// </summary>
    private DesktopPool()
        : base(
            ObjectPool<DesktopHolder>.GetDefault(
                typeof (DesktopPool),
                ObjectPool<DesktopHolder>.Setting_InitialCapacity,
                0),
            LicenseChecker.GetInstance().IsLicensed() ? ObjectPool<DesktopHolder>.GetDefault(
                typeof (DesktopPool), 
                ObjectPool<DesktopHolder>.Setting_MaxCapacity, 
                10) : 1)
    {

    }

    public static readonly DesktopPool Instance = new DesktopPool();

    /// <summary>
    /// Keeps the pool from being built before its first use: without a static constructor Mono may
    /// build it as soon as a method that names it is compiled.
    /// </summary>
    static DesktopPool() { }

    protected override DesktopHolder Create()
    {
        return new DesktopHolder();
    }

    /// <summary>
    /// Rejects null holders and holders whose desktop no longer responds, so the pool does not hand
    /// them out.
    /// </summary>
    protected override bool Validate(DesktopHolder obj)
    {
        return obj != null && OfficeBridge.IsDesktopAlive(obj.GetDesktop()); 
    }
}
