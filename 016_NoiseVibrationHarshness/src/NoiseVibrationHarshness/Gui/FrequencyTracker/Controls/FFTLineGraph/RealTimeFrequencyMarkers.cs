/*
 * Keeps one bobbing harmonic marker per vibration and refreshes its frequency, code, colour and
 * unit as new values arrive. The dictionary is exposed directly, so the entries added through
 * FrequencyMarkers are the ones that updates reach.
 */
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using BrivaVik.Units;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class RealTimeFrequencyMarkers
    {
        private readonly Dictionary<Vibration, BobbingHarmonicMarker> _frequencyMarkers = new Dictionary<Vibration, BobbingHarmonicMarker>();
        public Dictionary<Vibration, BobbingHarmonicMarker> FrequencyMarkers => _frequencyMarkers;

        public void UpdateFrequencyPoint(Vibration id, float frequency, string code, Color color, UnitBase unit)
        {
            try
            {

                // An id with no entry is ignored, and no marker is created here.
                if (_frequencyMarkers.TryGetValue(id, out BobbingHarmonicMarker bobbingHarmonicMarker))
                {


                        bobbingHarmonicMarker.Frequency = frequency;
             
                        bobbingHarmonicMarker.Code = code;
                        bobbingHarmonicMarker.Color = color;
                        bobbingHarmonicMarker.Id = id;
                        bobbingHarmonicMarker.Unit = unit;
                    
                    _frequencyMarkers[id] = bobbingHarmonicMarker;
                }

            }


            catch (KeyNotFoundException e)
            {
                Tracer.WriteLine(TraceLevel.Info, "Error key not found = " + e, true);
            }
        }

        public void Clear()
        {
            // Empties the shared dictionary, so later updates do nothing until markers are added
            // again.
            _frequencyMarkers.Clear();
        }
    }
}
