namespace Velbebex.Services.Viewports
{
    /// <summary>
    /// Shows a view over the whole screen and back.
    /// </summary>
    public interface IFullscreenModeService
    {
        void ExitFullscreen();
    }
}
