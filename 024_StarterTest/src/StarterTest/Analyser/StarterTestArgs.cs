using System;
using System.Collections.Generic;
using BrivaVik.Signals;

namespace StarterTest.Analyser
{
    /// <summary>
    /// Holds one starter test: the signals, flat sample arrays for the analyser, the event log and
    /// the capture time.
    /// </summary>
    public class StarterTestArgs
    {
        public StarterTestArgs()
        {
            CaptureTime = DateTime.Now;
            EventLog = new List<string>();
        }

        public SignalF? BatteryVoltage { get; set; }

        public SignalF? BatteryCurrent { get; set; }

        // Arguments that are required are taken from Velbebex enters and setup before running
        // This means that these have to be set, unless the BatteryVoltage AND BatteryCurrent signals are set (Which should have been done prior)
        public float[]? Voltage { get; set; }

        public float[]? Current { get; set; }

        public List<string> EventLog { get; set; }

        public DateTime CaptureTime { get; set; }

        /// <summary>
        /// Fills an array only when it is null or empty; an array already set is kept until
        /// SetSignals clears it. When filling, the matching signal must not be null.
        /// </summary>
        public void Prepare()
        {
            if (Voltage == null || Voltage.Length == 0)
            {
                Voltage = BatteryVoltage.Data;
            }

            if (Current == null || Current.Length == 0)
            {
                Current = BatteryCurrent.Data;
            }
        }

        public void SetSignals(SignalF voltage, SignalF current)
        {
            this.CaptureTime = DateTime.Now;
            this.BatteryVoltage = voltage;
            this.BatteryCurrent = current;
            // The arrays of the previous capture are dropped, so Prepare takes the new signals.
            this.Voltage = null;
            this.Current = null;
        }
    }
}
