/*
 * Declares the enums shared by the driver layer: channels and trigger sources, ETS modes, status
 * codes, info selectors, threshold modes, time units, trigger directions and voltage ranges.
 * Several enums give two or more names to the same number. Turning such a value back into a name,
 * as ToString does, may return any of those names, so compare these values by number.
 */
namespace Velbebex.Drivers
{
    /// <summary>
    /// ChannelA to ChannelD are 0 to 3, External is 4 and Auxiliary is 5.
    /// </summary>
    public enum Channels : int
    {
        ChannelA = 0,
        ChannelB,
        ChannelC,
        ChannelD,
        External,
        Auxiliary,
        /// <summary>
        /// The trigger source counts are 6, one past Auxiliary. The channel counts are 4, one past
        /// ChannelD. These suit loop bounds over the members below them.
        /// </summary>
        PS3000_MAX_TRIGGER_SOURCES = Auxiliary + 1,
        PS4000_MAX_TRIGGER_SOURCES = Auxiliary + 1,
        PS5000_MAX_TRIGGER_SOURCES = Auxiliary + 1,
        PS2000_MAX_CHANNELS = ChannelD + 1,
        PS3000_MAX_CHANNELS = ChannelD + 1,
        PS4000_MAX_CHANNELS = ChannelD + 1,
        PS5000_MAX_CHANNELS = ChannelD + 1,
        /// <summary>
        /// The NONE members equal Auxiliary (5), so a value of 5 cannot tell them apart.
        /// </summary>
        PS2000_NONE = Auxiliary,
        PS3000_NONE = Auxiliary
    }

    public enum EtsModes : int
    {
        Off = 0,
        Fast = 1,
        Slow = 2
    }

    /// <summary>
    /// Return codes for API calls.
    /// </summary>
    public enum VelbebexStatus : uint
    {
        /// <summary>
        /// Status values run upward from 0 for Ok. A cast from a number with no member, such as
        /// 0x3E, prints as that number.
        /// </summary>
        Ok = 0x00000000,
        MaxUnitsOpened = 0x00000001,
        MemoryFail = 0x00000002,
        NotFound = 0x00000003,
        FirmwareFail = 0x00000004,
        OpenOperationInProgress = 0x00000005,
        OperationFailed = 0x00000006,
        NotResponding = 0x00000007,
        ConfigFail = 0x00000008,
        KernelDriverTooOld = 0x00000009,
        EEPromCorrupt = 0x0000000A,
        OperatingSystemNotSupported = 0x0000000B,
        InvalidHandle = 0x0000000C,
        InvalidParameter = 0x0000000D,
        InvalidTimebase = 0x0000000E,
        InvalidVoltageRange = 0x0000000F,
        InvalidChannel = 0x00000010,
        InvalidTriggeChannel = 0x00000011,
        InvalidConditionChannel = 0x00000012,
        NoSignalGenerator = 0x00000013,
        StreamingFailed = 0x00000014,
        BlockModeFailed = 0x00000015,
        NullParameter = 0x00000016,
        EtsModeSet = 0x00000017,
        DataNotAvailable = 0x00000018,
        StringBufferToSmall = 0x00000019,
        EtsNotSupported = 0x0000001A,
        AutoTriggerTimeToShort = 0x0000001B,
        BufferStall = 0x0000001C,
        TooManySamples = 0x0000001D,
        TooManySegments = 0x0000001E,
        PulseWidthQualifier = 0x0000001F,
        Holdoff = 0x00000020,
        SourceDetails = 0x00000021,
        Conditions = 0x00000022,
        UserCallback = 0x00000023,
        DeviceSampling = 0x00000024,
        NoSamplesAvailable = 0x00000025,
        SegmentOutOfRange = 0x00000026,
        Busy = 0x00000027,
        StartIndexInvalid = 0x00000028,
        InvalidInfo = 0x00000029,
        InfoUnavailable = 0x0000002A,
        InvalidSampleInterval = 0x0000002B,
        TriggerError = 0x0000002C,
        Memory = 0x0000002D,
        SigGenParam = 0x0000002E,
        ShotsSweepsWarning = 0x0000002F,
        SiggenTriggerSource = 0x00000030,
        AuxOutputConflict = 0x00000031,
        AuxOutputEtsConflict = 0x00000032,
        WarningExtThresholdConflict = 0x00000033,
        WarningAuxOutputConflict = 0x00000034,
        SiggenOutputOverVoltage = 0x00000035,
        /// <summary>
        /// HoldoffNull and DelayNull share 0x36.
        /// </summary>
        HoldoffNull = 0x00000036,
        DelayNull = 0x00000036,
        InvalidBuffer = 0x00000037,
        SiggenOffsetVoltage = 0x00000038,
        SiggenPkToPk = 0x00000039,
        Cancelled = 0x0000003A,
        SegmentNotUsed = 0x0000003B,
        InvalidCall = 0x0000003C,
        GetValuesInterrupted = 0x0000003D,
        NotUsed = 0x0000003F,
        InvalidSampleratio = 0x00000040,
        InvalidState = 0x00000041,
        NotEnoughSegments = 0x00000042,
        DriverFunction = 0x00000043,
        Reserved = 0x00000044,
        InvalidCoupling = 0x00000045,
        BuffersNotSet = 0x00000046,
        RatioModeNotSupported = 0x00000047,
        RapidNotSupportAggregation = 0x00000048,
        InvalidTriggerProperty = 0x00000049,

        /// <summary>
        /// Success is another name for Ok (0).
        /// </summary>
        Success = Ok
    }

    /// <summary>
    /// Selectors 0 to 6 choose which piece of unit information is requested.
    /// </summary>
    public enum VelbebexInfo : uint
    {
        /// <summary>
        /// Driver version
        /// </summary>
        DriverVersion = 0x00000000,

        /// <summary>
        /// USB version
        /// </summary>
        UsbVersion = 0x00000001,

        /// <summary>
        /// Hardware version
        /// </summary>
        HardwareVersion = 0x00000002,

        /// <summary>
        /// Variant info
        /// </summary>
        VariantInfo = 0x00000003,

        /// <summary>
        /// Serial.Batch
        /// </summary>
        BatchAndSerial = 0x00000004,

        /// <summary>
        /// Calibration date
        /// </summary>
        CalDate = 0x00000005,

        /// <summary>
        /// Kernel version
        /// </summary>
        KernelVersion = 0x00000006
    }

    public enum ThresholdModes : int
    {
        Level = 0,
        Window
    }

    /// <summary>
    /// Time units of measurement.
    /// </summary>
    public enum TimeUnits : int
    {
        /// <summary>
        /// Each step is a factor of 1000, from fs (0) up to s (5). For example, ns is 2, three
        /// orders of magnitude above fs.
        /// </summary>
        fs = 0,
        ps,
        ns,
        us,
        ms,
        s
    }

    /// <summary>
    /// Backed by a 16-bit short, unlike TriggerDirections2, which uses int.
    /// </summary>
    public enum TriggerDirections1 : short
    {
        Rising = 0,
        Falling
    }

    /// <summary>
    /// LogicAbove through NegativeRunt run from 0 to 10. The Upper group and the window group each
    /// restart at 0, so LogicAboveUpper equals LogicAbove and EnterOrExitWindow equals
    /// RisingOrFalling (4).
    /// </summary>
    public enum TriggerDirections2 : int
    {
        LogicAbove = 0,
        LogicBelow,
        Rising,
        Falling,
        RisingOrFalling,

        LogicAboveLower,
        LogicBelowLower,
        RisingLower,
        FallingLower,
        PositiveRunt,
        NegativeRunt,
        LogicAboveUpper = 0,
        LogicBelowUpper,
        RisingUpper,
        FallingUpper,

        LogicInsideWindow = 0,
        LogicOutsideWindow,
        EnterWindow,
        ExitWindow,
        EnterOrExitWindow,

        /// <summary>
        /// None is 2, the same value as Rising, RisingUpper and EnterWindow.
        /// </summary>
        None = EnterWindow
    }

    /// <summary>
    /// Implicit values rise from Range10MV (0) to Range100V (12) in order of size, so a larger
    /// value means a wider range.
    /// </summary>
    public enum VoltageRanges : int
    {
        Range10MV,
        Range20MV,
        Range50MV,
        Range100MV,
        Range200MV,
        Range500MV,
        Range1V,
        Range2V,
        Range5V,
        Range10V,
        Range20V,
        Range50V,
        Range100V
    }

}
