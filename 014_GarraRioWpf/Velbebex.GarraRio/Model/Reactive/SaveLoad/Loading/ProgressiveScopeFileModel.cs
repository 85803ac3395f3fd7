using System.Diagnostics;
using Velbebex.Common;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio.Reactive.SaveLoad.Loading
{
    /// <summary>
    /// Opens a file into the scope, as the menu, the command line and a second instance do.
    /// </summary>
    public sealed partial class ProgressiveScopeFileModel
    {
        private readonly DeviceController _controller;

        internal ProgressiveScopeFileModel(DeviceController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Loads the file as the scope's capture. Refused while the program's throttle
        /// (<see cref="LoadingThrottleProvider"/>) keeps loading off after the last load.
        /// </summary>
        /// <param name="changeUI">Whether the scope's settings (channels, timebase, trigger) take the file's.</param>
        public bool LoadFilterFromLegacyOrSingleFileFormat(LoadFileSettings settings, ref GarraRioFileType fileType, bool changeUI)
        {
            var throttle = LoadingThrottleProvider.Throttle;
            if (throttle != null)
            {
                if (!throttle.LoadingEnabled)
                {
                    Tracer.WriteLine(TraceLevel.Warning, "GarraRio: " + settings.FilePath + " is not loaded, as a load has just begun.");
                    return false;
                }

                throttle.DisallowLoadingUntilNextIdlePeriod();
            }

            if (!_controller.Reactive.Loader.LoadFile(settings, ref fileType, true))
                return false;
            if (changeUI)
                _controller.ScopeModel.ApplySettings(_controller.ScopeModel.Waveform.Settings);
            return true;
        }
    }
}
