using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Additional Protocol Setting (for GUI)
    /// </summary>
    [Serializable]
    public class ProtocolAdditionalSetting : IProtocolAdditionalSetting
    {   
        /// <summary>The label text</summary>
        public string ControlLabel { get; private set; }
        /// <summary>The index of the current setting</summary>
        public int CurrentSetting { get; private set; }
        /// <summary>A dictionary mapping settings ids to their values</summary>
        public Dictionary<int, string> SettingValues { get; private set; }

        /// <summary>Create a protocol additional setting</summary>
        /// <param name="controlLabel">The label</param>
        /// <param name="currentSetting">The current setting index</param>
        /// <param name="settingValues">The setting values</param>
        public ProtocolAdditionalSetting(string controlLabel, int currentSetting, Dictionary<int, string> settingValues)
        {
            // CurrentSetting is meant to be a key of SettingValues, not a position in it, because
            // the values are stored in a dictionary keyed by int.
            ControlLabel = controlLabel;
            CurrentSetting = currentSetting;
            // The dictionary is stored by reference, so later edits by the caller show through
            // SettingValues.
            SettingValues = settingValues;
        }
    }
}
