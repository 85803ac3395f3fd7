using Velbebex.GarraRio.Reactive.SaveProcess;

namespace Velbebex.GarraRio.Reactive.SaveLoad.Interfaces
{
    /// <summary>
    /// What loading, saving and sending a capture needs of the scope (the <see cref="DeviceController"/>).
    /// </summary>
    public interface IPrepareSaveAndSendToServer
    {
        /// <summary>The loading and saving of files.</summary>
        SaveAndUploadProcess Reactive { get; }

        /// <summary>The capture the scope holds; null before the first capture or load.</summary>
        IWaveformItem LoadedWaveform { get; }

        ScopeModel ScopeModel { get; }
    }

    /// <summary>
    /// A capture the scope holds (<see cref="WaveformItem"/>).
    /// </summary>
    public interface IWaveformItem
    {
        /// <summary>The file it was loaded from; null for a capture made on the device.</summary>
        string FilePath { get; }
    }
}
