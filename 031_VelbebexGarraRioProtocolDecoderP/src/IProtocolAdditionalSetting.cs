using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// The Protocol Additional Setting
    /// </summary>
    public interface IProtocolAdditionalSetting
    {   
        /// <summary>
        /// The Label of the setting
        /// </summary>
        string ControlLabel { get; }

        /// <summary>
        /// The current setting key index in SettingValues
        /// </summary>
        int CurrentSetting { get; }

        /// <summary>
        /// The list of values for the setting
        /// </summary>
        Dictionary<int, string> SettingValues { get;}
    }
}
