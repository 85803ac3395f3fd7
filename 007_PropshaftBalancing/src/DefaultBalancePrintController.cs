using BalancingLibrary.Config;

/// <summary>
/// A balancing control using the second default config
/// </summary>
internal class DefaultBalancePrintController : BalancingPrintController
{

    /// <summary>
    /// <see cref="IBalanceConfig"/>
    /// </summary>
    protected override IBalanceConfig DefaultBalanceConfig
    {
        // Seeds the config dialog with the secondary default instead of the base one.
        get { return BalanceConfigDefaults.CreateSecondary(); }
    }
}
