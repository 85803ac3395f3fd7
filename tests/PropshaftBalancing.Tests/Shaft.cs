using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Signals;
using MelnoZa.Common.Capture;
using PropshaftBalancing.Controls;
using Velbebex.Devices;

namespace PropshaftBalancing.Tests
{
    /// <summary>
    /// A spinning propshaft for the analysers: the opto sensor sees a reflective strip over the
    /// first tenth of each turn, and the accelerometer sees a sine at shaft speed whose size and
    /// timing follow the sum of the imbalance and the weights on the shaft (grams at angles).
    /// </summary>
    internal sealed class Shaft
    {
        public double Rpm = 1300;
        public double SampleRate = 25000;
        public double Seconds = 2.0;
        public double VoltsPerGram = 0.01;
        public Complex Imbalance;
        public readonly List<Complex> Weights = new List<Complex>();

        public static Complex Grams(double grams, double angle) => Complex.FromPolarCoordinates(grams, angle);

        public Complex Net
        {
            get
            {
                Complex net = Imbalance;
                foreach (var w in Weights) net += w;
                return net;
            }
        }

        public void Capture(out SignalF vibration, out SignalF opto)
        {
            int n = (int)(Seconds * SampleRate);
            var v = new float[n];
            var o = new float[n];
            Complex net = Net;
            double turnsPerSecond = Rpm / 60.0;
            for (int i = 0; i < n; i++)
            {
                double angle = 2 * Math.PI * turnsPerSecond * i / SampleRate;
                v[i] = (float)(VoltsPerGram * net.Magnitude * Math.Cos(angle - net.Phase));
                o[i] = (angle / (2 * Math.PI)) % 1.0 < 0.1 ? 5f : 0f;
            }
            vibration = new SignalF(n, 1.0 / SampleRate, v);
            opto = new SignalF(n, 1.0 / SampleRate, o);
        }
    }

    /// <summary>
    /// Hands captures to an analyser the way BalanceDeviceController does once its converter
    /// delivers data (vibration, second vibration, opto).
    /// </summary>
    internal sealed class FeedController : BaseDeviceController
    {
        public override IConverter Converter { get; set; }
        public override void Start() { }
        public override void Stop() { }
        public override void Dispose() { }

        public void Feed(Shaft shaft)
        {
            shaft.Capture(out var vibration, out var opto);
            OnNewData(vibration, null, opto);
        }
    }

    /// <summary>
    /// The balancing screen's text and message boxes, recorded; yes/no questions are answered yes.
    /// </summary>
    internal sealed class RecordingUI : IBalanceUIControl
    {
        public readonly List<string> Text = new List<string>();
        public IntPtr Handle => IntPtr.Zero;
        public void AddText(string input) { lock (Text) Text.Add(input); }
        public void ClearText() { lock (Text) Text.Clear(); }
        public void ShowMessageBox(string text, string caption) { lock (Text) Text.Add(text); }
        public bool ShowMessageBoxYesNo(string text, string caption) => true;

        public static void WaitFor(Func<bool> condition, int seconds = 120)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("analyser did not get there");
                Thread.Sleep(20);
            }
        }
    }
}
