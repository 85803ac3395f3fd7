namespace Velbebex.Common.Types.Events
{
    /// <summary>
    /// Published when a lightbox (a dialog over the main window) opens.
    /// </summary>
    public sealed class LightboxOpeningEvent
    {
    }

    /// <summary>
    /// Published when the lightbox closes.
    /// </summary>
    public sealed class LightboxClosingEvent
    {
    }
}
