namespace NorleFen.DalDefinitions
{
    /// <summary>
    /// Scope families, as the USB plug events and the device classes name them.
    /// </summary>
    public enum DeviceSeries
    {
        NONE = 0,
        TwoThousand,
        TwoThousandMSO,
        ThreeThousand,
        FourThousandA,
        FiveThousand,
        PS3000,
        PS4000A,
        PS4444,
        GarraRio4000
    }
}
