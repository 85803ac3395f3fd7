namespace PropshaftBalancing.Config.Interfaces
{
    /// <summary>
    /// Marks a config whose weights are two jubilee clamps; the factory then builds a
    /// JubileeWeightPlacement.
    /// </summary>
    public interface IJubileeWeightBalanceConfig : IBalanceConfig
    {
    }
}
