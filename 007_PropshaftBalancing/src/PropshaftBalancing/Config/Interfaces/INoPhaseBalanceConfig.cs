namespace PropshaftBalancing.Config.Interfaces
{
    /// <summary>
    /// Marks a config measured without a phase reference (three trial runs); the factory then
    /// builds a NoPhaseBalanceAnalyser.
    /// </summary>
    public interface INoPhaseBalanceConfig : IBalanceConfig
    {
    }
}
