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
        TorlaRia = 19,

        // The variants the plug-ins name; nothing in the tree ties them to the values above, so
        // they take their own.
        ATech = 20,
        CAT = 21,
        DortaTro = 22,
        GM = 23,
        Png = 24,
        VE_NvhStatic = 25,
        ValvivelVersion = 26
    }
}
