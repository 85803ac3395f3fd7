/*
 * Describes, read-only, the host details that usage statistics report. JavaEnabled is nullable, so
 * an implementation can leave it unknown. Screen and viewport sizes are unsigned, which rules out
 * negative values.
 */
using NorleFen.Graphing.Graph;

namespace NorleFen.Analytics
{
    /// <summary>
    /// The machine and window the usage statistics describe.
    /// </summary>
    public interface IEnvironment
    {
        string CharacterSet { get; }

        string FlashVersion { get; }

        string IpAddress { get; }

        bool? JavaEnabled { get; }

        string LanguageCode { get; }

        uint ScreenColorDepth { get; }

        uint ScreenHeight { get; }

        uint ScreenWidth { get; }

        uint ViewportHeight { get; }

        uint ViewportWidth { get; }

        ColourFormat ColourFormat { get; }
    }
}
