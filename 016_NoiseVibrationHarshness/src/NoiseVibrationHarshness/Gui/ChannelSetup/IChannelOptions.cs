/*
 * Declares the channel options contract, which exposes the tach selector under an OBD region plus
 * two resets: one for the less-than-three-channels state and one for the sensor mode list.
 */
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using BrivaVik;
using BrivaVik.Ranges;
using Velbebex.Automotive.OBD;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public interface IChannelOptions
    {
        #region OBD

        TachSelector TachSelector { get; }

        #endregion

        void ResetIsLessThanThreeChannels();
        void ResetSensorModeList();
    }
}
