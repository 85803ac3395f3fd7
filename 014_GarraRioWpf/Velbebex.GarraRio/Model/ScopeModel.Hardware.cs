using Velbebex.GarraRio.Reactive.DigitalChannels;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.GarraRio.Reactive.SignalGenerator;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// The scope's digital inputs, the probes its channels can take and its signal generator.
    /// </summary>
    public sealed partial class ScopeModel
    {
        public DigitalSettings Digital { get; } = new DigitalSettings();

        public ProbeLibrary Probes { get; } = new ProbeLibrary();

        public SignalGeneratorSettings SignalGenerator { get; } = new SignalGeneratorSettings();
    }
}
