using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Packet Inversion
    /// </summary>
    [Serializable]
    public class ProtocolInvertPacketSettings : IProtocolInvertPacketSettings
    {
        /// <summary>
        /// Whether invert is allowed for the packets
        /// </summary>
        public bool Invert { get; private set; }

        /// <summary>
        /// Settings group to show this setting in or empty
        /// </summary>
        public string ShowInAdvancedSettings { get; private set; }

        /// <summary>Create protocol invert packet settings (no advanced label)</summary>
        /// <param name="invert">Whether inverting is allowed</param>
        public ProtocolInvertPacketSettings(bool invert)
        {
            // This overload sets the group to the empty string, not null. Consumers must treat
            // empty as meaning no advanced group.
            Invert = invert;
            // The empty string here is the same no-group value that BaseProtocolPlugin's default
            // InvertPacketBits produces through this constructor.
            ShowInAdvancedSettings = string.Empty;
        }

        /// <summary>Create protocol invert packet settings</summary>
        /// <param name="invert">Whether inverting is allowed</param>
        /// <param name="showinAdvancedSettings">The advanced settings label</param>
        public ProtocolInvertPacketSettings(bool invert, string showinAdvancedSettings)
        {
            // Invert says whether inverting is allowed. Whether the bits are currently inverted is
            // reported separately through UpdateSettings(bool).
            Invert = invert;
            ShowInAdvancedSettings = showinAdvancedSettings;
        }
    }
}
