namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Input range index sent to the drivers. 0 to 12 are the native voltage ranges (029's
    /// VoltageRanges, ±10 mV to ±100 V in 1-2-5 steps); the HR_ and e names are the same indices
    /// under the names the device classes use. Intelligent-probe ranges have no native value in
    /// this source: they are numbered here from 4001 (4010 is a range 011 names by number only),
    /// and ToMinMaxTuple gives their span where the name states it.
    /// </summary>
    public enum ChannelRange
    {
        Range_10MV = 0,
        Range_20MV = 1,
        Range_50MV = 2,
        Range_100MV = 3,
        Range_200MV = 4,
        Range_500MV = 5,
        Range_1V = 6,
        Range_2V = 7,
        Range_5V = 8,
        Range_10V = 9,
        Range_20V = 10,
        Range_50V = 11,
        Range_100V = 12,

        HR_0V05 = Range_50MV,
        HR_20V = Range_20V,
        HR_100V = Range_100V,
        eOneHundredVolts = Range_100V,

        R_40_0_volts = 4001,
        R_80_0_volts = 4002,
        RPM_CT5010 = 4003,
        RPM_CT5011 = 4004,
        RPM_CT5012 = 4005,
        RPM_CT5013 = 4006,
        TMP_TA194 = 4007,
        PRV_Strain = 4008
    }
}
