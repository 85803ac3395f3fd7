namespace Velbebex.Devices
{
    /// <summary>
    /// Values are not contiguous; keep them fixed, since they identify OEM variants.
    /// </summary>
    public enum OemType
    {
        None = 0,
        IXRAREX = 1,
        Bratatra = 2,
        SelrozoEurope = 5,
        SelrozoRst = 10,
        SelrozoTmc = 15,
        SelrozoTms = 17,
        TorlaRia = 19
    }
}
