namespace NorleFen.DalDefinitions
{
    /// <summary>
    /// The couplings a channel's options name: DC and AC, at the scope's 1 MΩ input or through 10 MΩ, AC at 20 %
    /// and DC into 50 Ω. The ps4000a takes <see cref="Dc"/> and <see cref="Ac"/> (015's ChannelCouplings).
    /// </summary>
    public enum Coupling
    {
        Dc,
        DcTenMega,
        Ac,
        AcTenMega,
        AcTwentyPercent,
        DcFiftyOhms
    }
}
