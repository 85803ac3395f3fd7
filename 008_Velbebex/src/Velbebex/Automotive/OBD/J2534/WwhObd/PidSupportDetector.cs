using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Common;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using QuavoRix;

namespace Velbebex.Automotive.OBD.J2534.WwhObd
{
    /// <summary>
    /// Detects PID support step by step, one batch of ECUs and one support-checking DID range for
    /// each call, so that the calls can be spread over time.
    /// </summary>
    public class PidSupportDetector
    {
        /// <summary>
        /// PID detection stops at F5E0 instead of at the last DID-checking DID.
        /// </summary>
        private const int LastPidDid = WwhObdSupportedDids.LastPidSupportCheckingDid;

        private readonly WwhObdSupportedDids _supportedDids;

        private List<DetectedEcu> _ecusForCheckingDidSupport;

        public PidSupportDetector(WwhObdSupportedDids wwhObdSupportedDids)
        {
            _supportedDids = wwhObdSupportedDids;
        }

        /// <summary>
        /// Null until the first call; after that it holds the last checking DID handed on as the
        /// upper limit.
        /// </summary>
        private int? PidDetectionLastDidProcessed { get; set; }

        /// <summary>
        /// Indicates if checking of the vehicle for support of PIDs (standard OBD-II information) has been completed (either successfully or unsuccessfully).
        /// </summary>
        public bool PidDetectionComplete { get; private set; } = false;

        /// <summary>
        /// Indicates whether the checking of the vehicle for support of PIDs (standard OBD-II information) failed, if it is indeed completed. 
        /// </summary>
        public bool PidDetectionFailed { get; private set; } = false;

        /// <summary>
        /// This method detects supported PIDs (standard OBD-II information) for a group of ECUs on a single CAN ID. It only detects PIDs for a number of ECUs limited by the Vehicle Communication Interface (VCI) - it should be called repeatedly until
        /// the PidDetectionComplete property indicates that detection has been completed. This should be called at some interval, after all ECUs have been detected, to identify all supported PIDs for a vehicle.
        /// </summary>
        /// <param name="detectedEcus">The ECUs that should be queried for PID support.</param>
        /// <returns>Returns true if either communications were initiated successfully and the method should be called again after a small delay; 
        /// or returns false if detection already complete, or the first attempt to communicate with the vehicle failed. If it failed, the PidDetectionFailed property will be true as well.</returns>
        public bool DetectMoreSupportedPids(ImmutableList<DetectedEcu> detectedEcus, bool logCommunications)
        {
            if (PidDetectionComplete)
                return false;
            if (detectedEcus.Count == 0)
            {
                PidDetectionComplete = true;
                PidDetectionFailed = false; //Though no communications were attempted.
                return false;
            }

            int didToStartWith;
            if (PidDetectionLastDidProcessed == null)
            {
                Tracer.WriteLine(TraceLevel.Info, "Starting detection of PID support using " + detectedEcus.Count + " different CAN IDs/ECUs.");
                didToStartWith = WwhObdSupportedDids.FirstPidSupportCheckingDid;
                AdvancePidDidToNextDidSupportCheckingDid(ref didToStartWith);
                _ecusForCheckingDidSupport = new List<DetectedEcu>(detectedEcus);
            }
            else
            {
                didToStartWith = PidDetectionLastDidProcessed.Value;
                // An empty list means every ECU got a filter in the last batch, so the limit moves
                // up by 0x20 and the full ECU list is used again.
                if (_ecusForCheckingDidSupport.Count == 0)
                {
                    didToStartWith += WwhObdSupportedDids.GapBetweenSupportCheckingDids;
                    // Moving past F5E0 means that every range has been covered.
                    if (didToStartWith > LastPidDid)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "PID support detection completed successfully.");
                        PidDetectionComplete = true;
                        PidDetectionFailed = false;
                        return false;
                    }
                    else
                    {
                        AdvancePidDidToNextDidSupportCheckingDid(ref didToStartWith);
                        _ecusForCheckingDidSupport = new List<DetectedEcu>(detectedEcus);
                    }
                }
            }
            // Each pass sends requests from F400 up to didToStartWith. Ranges already known are
            // skipped, so in effect only the new range is asked for.
            bool communicationsStarted = _supportedDids.DetectAvailableDidsForASingleBatchOfEcus(_ecusForCheckingDidSupport, didToStartWith, logCommunications);

            PidDetectionLastDidProcessed = didToStartWith;
            if (!communicationsStarted)
            {
                Tracer.WriteLine(TraceLevel.Info, "PID support detection failed.");
                PidDetectionComplete = true;
                PidDetectionFailed = true;
            }
            return communicationsStarted;
        }

        /// <summary>
        /// Moves the DID up by one step of 0x20, unless that step would go past F5E0; for example,
        /// F400 becomes F420.
        /// </summary>
        private static void AdvancePidDidToNextDidSupportCheckingDid(ref int did)
        {
            int stepsForward = 1;
            while (stepsForward > 0)
            {
                int potentialDidForward = did + WwhObdSupportedDids.GapBetweenSupportCheckingDids;
                if (potentialDidForward > LastPidDid)
                    break;

                did = potentialDidForward;
                stepsForward--;
            }
        }
    }
}
