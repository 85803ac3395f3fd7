using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Signal Level Condition
    /// </summary>
    [Serializable]
    public class PacketSignalLevelCondition : IPacketCondition
    {
        /// <summary>The type of the condition (high or low)</summary>
        public Type Type { get { return typeof(SignalLevel); } }
        /// <summary>The value of the condition (the expected signal level)</summary>
        public object Value { get; private set; }
        /// <summary>Minimum required duration that the signal is at this level for in seconds (or NaN)</summary>
        public float TimeDurationMin { get; private set; }
        /// <summary>Maximum required duration that the signal is at this level for in seconds (or Nan)</summary>
        public float TimeDurationMax { get; private set; }
        /// <summary>The group of settings to show this condition in</summary>
        public string ShowInAdvancedSettings { get; private set; }

    
        /// <summary>Create a signal level packet condition</summary>
        /// <param name="conditionValue">The expected signal level</param>
        /// <param name="timeDurationMin">The minimum duration that the levle should be held for (seconds)</param>
        /// <param name="timeDurationMax">The maximum duration that the levle should be held for (seconds)</param>
        /// <param name="showInAdvancedSettings">The group of settings to show this condition in</param>
        public PacketSignalLevelCondition(SignalLevel conditionValue, float timeDurationMin = float.NaN, float timeDurationMax = float.NaN, string showInAdvancedSettings = null)
        {
            // Value holds a boxed SignalLevel, which matches the fixed Type of SignalLevel.
            Value = conditionValue;
            // Both durations are in seconds and default to NaN, which means no bound. Passing only
            // a minimum leaves the maximum open, and passing neither makes the condition
            // level-only. Comparisons against NaN are false, so each bound needs a NaN test before
            // use.
            TimeDurationMin = timeDurationMin;
            TimeDurationMax = timeDurationMax;
            ShowInAdvancedSettings = showInAdvancedSettings;
        }
    }
}
