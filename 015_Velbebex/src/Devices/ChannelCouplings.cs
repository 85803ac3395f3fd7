namespace Velbebex.Devices
{
    /// <summary>
    /// PS4000AChannel casts these values to Int16 for the driver, so AC must stay 0 and DC must
    /// stay 1.
    /// </summary>
    public enum ChannelCouplings
    {
        AC = 0,
        DC = 1,

        // Names the callers use for the two couplings.
        ACCoupling = AC,
        AcCoupling = AC,
        DcCoupling = DC,
        DcVolts = DC
    }
}
