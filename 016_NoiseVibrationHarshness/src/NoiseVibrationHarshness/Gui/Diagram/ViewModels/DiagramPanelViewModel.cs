/*
 * Forwards each call unchanged to the DiagramViewModel given to its constructor. It holds no state
 * and adds no checks, so call order and null handling are whatever DiagramViewModel requires.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels
{
    public class DiagramPanelViewModel
    {
        private readonly DiagramViewModel diagramViewModel;

        public DiagramPanelViewModel(DiagramViewModel diagramViewModel)
        {
            this.diagramViewModel = diagramViewModel;
        }

        /// <summary>
        /// No results are filtered or cached here; each set goes straight through.
        /// </summary>
        public void Update(VibrationAnalyserAllChannelResults resultsSet)
        {
            diagramViewModel.Update(resultsSet);
        }

        public void SetVibrationController(VibrationController vibrationController)
        {
            diagramViewModel.SetVibrationController(vibrationController);
        }

        public void SetVibrationSettings(IVibrationSettings vibrationSettings)
        {
            diagramViewModel.SetVibrationSettings(vibrationSettings);
        }
    }
}
