namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Channel, trigger and timing values the scope drivers take. Values follow 029's
    /// Enumerations where it gives them.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// Channel numbering of the ps3000/ps4000 drivers and of the device classes (029 Channels).
        /// </summary>
        public enum Channel
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            External = 4,
            Aux = 5,
            Auxilliary = Aux
        }

        /// <summary>
        /// Channel numbering of the ps4000a driver, which leaves room for eight inputs before the
        /// external and auxiliary ones.
        /// </summary>
        public enum PS4000A_Channel
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            E = 4,
            F = 5,
            G = 6,
            H = 7,
            External = 8,
            Aux = 9
        }

        /// <summary>
        /// Source of a trigger condition, in <see cref="Channel"/> numbering until
        /// <see cref="TranslateToPS4000AChannel(TriggerSource)"/> moves it to the ps4000a one.
        /// </summary>
        public enum TriggerSource
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            External = 4,
            Auxiliary = 5
        }

        public enum TriggerState
        {
            DONT_CARE = 0,
            TRUE = 1,
            FALSE = 2,
            Cnd_True = TRUE
        }

        /// <summary>
        /// 029's TriggerDirections2; NONE has the value 029 gives None.
        /// </summary>
        public enum ThresholdDirection
        {
            Above = 0,
            Below = 1,
            Rising = 2,
            Falling = 3,
            RisingOrFalling = 4,
            RISING = Rising,
            FALLING = Falling,
            NONE = Rising
        }

        public enum DownSamplingMode
        {
            None = 0,
            Aggregate = 1,
            Decimate = 2
        }

        /// <summary>
        /// Time units (029 TimeUnits, femtoseconds 0 to seconds 5); the PS4000_ names are the same
        /// units.
        /// </summary>
        public enum ReportedTimeUnits
        {
            FemtoSeconds = 0,
            PicoSeconds = 1,
            NanoSeconds = 2,
            MicroSeconds = 3,
            MilliSeconds = 4,
            Seconds = 5,
            PS4000_PS = PicoSeconds,
            PS4000_NS = NanoSeconds,
            PS4000_US = MicroSeconds,
            PS4000_MS = MilliSeconds,
            PS4000_S = Seconds
        }

        /// <summary>
        /// The vertical resolution of a flexible-resolution unit, in bits.
        /// </summary>
        public enum Resolution
        {
            Bits8 = 8,
            Bits12 = 12,
            Bits14 = 14,
            Bits15 = 15,
            Bits16 = 16
        }

        /// <summary>
        /// The resolution as shown, e.g. "12 bits".
        /// </summary>
        public static string ToResourceString(this Resolution resolution)
        {
            return (int)resolution + " bits";
        }

        public static PS4000A_Channel TranslateToPS4000AChannel(Channel channel)
        {
            switch (channel)
            {
                case Channel.External: return PS4000A_Channel.External;
                case Channel.Aux: return PS4000A_Channel.Aux;
                default: return (PS4000A_Channel)(int)channel;
            }
        }

        public static TriggerSource TranslateToPS4000AChannel(TriggerSource source)
        {
            return (TriggerSource)(int)TranslateToPS4000AChannel((Channel)(int)source);
        }
    }
}
