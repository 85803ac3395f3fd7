namespace NorleFen.DalDefinitions.Probes
{
    /// <summary>
    /// Whether a unit or probe has the power it needs.
    /// </summary>
    public enum ProbePowerState
    {
        Connected,
        Disconnected,
    }
}
