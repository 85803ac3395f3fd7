namespace NorleFen.DalDefinitions
{
    /// <summary>
    /// A channel's input coupling, with the input impedance or bandwidth limit it comes with.
    /// </summary>
    public enum Coupling
    {
        Dc,
        DcTenMega,
        Ac,
        AcTenMega,
        AcTwentyPercent,
        DcFiftyOhms,
    }
}

namespace NorleFen.DalDefinitions.Probes
{
    /// <summary>
    /// Whether a probe that needs power gets it.
    /// </summary>
    public enum ProbePowerState
    {
        Disconnected,
        Connected,
    }
}
