using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Reactive.Awg.Enumerated;
using Velbebex.GarraRio.Reactive.SignalGenerator;

namespace Velbebex.GarraRio.Reactive.Awg.Enumerated
{
    /// <summary>The standard shapes the AWG editor draws.</summary>
    public enum AwgWaveShapeType
    {
        Sine,
        Square,
        Triangle,
        RampUp,
        RampDown,
        HalfSine,
        Gaussian,
        Sinc
    }

    /// <summary>What a drag on the AWG's graph does: draw the waveform, or move the part of it shown.</summary>
    public enum AwgInteractionMode
    {
        Draw,
        Pan
    }
}

namespace Velbebex.GarraRio.Reactive.Awg
{
    /// <summary>
    /// The arbitrary waveform the AWG editor makes: samples in volts within the generator's ±2 V, played
    /// once a period. It is drawn, made of a standard shape or a bit stream, taken from a channel or a file,
    /// edited (flipped, normalised, scaled, moved, resampled), and each change can be undone.
    /// </summary>
    public sealed class AwgWaveform
    {
        private readonly Stack<double[]> _undo = new Stack<double[]>();
        private readonly Stack<double[]> _redo = new Stack<double[]>();

        public AwgWaveform(int count = 1024)
        {
            Samples = new double[Check(count)];
        }

        /// <summary>Raised after each change of the samples.</summary>
        public event EventHandler Changed;

        public double[] Samples { get; private set; }

        public int Count => Samples.Length;

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        /// <summary>Keeps the samples as they are for <see cref="Undo"/>; a drawing stroke calls it once, at its start.</summary>
        public void RecordUndo()
        {
            _undo.Push((double[])Samples.Clone());
            _redo.Clear();
        }

        public void Undo() => Swap(_undo, _redo);

        public void Redo() => Swap(_redo, _undo);

        /// <summary>
        /// Draws a straight line from one sample to another (the stroke of a drag between two mouse positions).
        /// </summary>
        public void Draw(int fromIndex, double fromVolts, int toIndex, double toVolts)
        {
            if (fromIndex > toIndex)
            {
                (fromIndex, toIndex) = (toIndex, fromIndex);
                (fromVolts, toVolts) = (toVolts, fromVolts);
            }

            for (var i = Math.Max(0, fromIndex); i <= Math.Min(Count - 1, toIndex); i++)
                Samples[i] = Limit(toIndex == fromIndex ? toVolts : fromVolts + (toVolts - fromVolts) * (i - fromIndex) / (toIndex - fromIndex));
            OnChanged();
        }

        /// <summary>
        /// Fills the waveform with <paramref name="cycles"/> cycles of a shape between two levels; a square
        /// wave is high for <paramref name="dutyCycle"/> percent of each cycle.
        /// </summary>
        public void Generate(AwgWaveShapeType shape, int cycles, double dutyCycle, double minimum, double maximum)
        {
            if (cycles < 1 || !(dutyCycle >= 0 && dutyCycle <= 100))
                throw new ArgumentOutOfRangeException(nameof(cycles), "A shape takes one or more cycles and a duty cycle of 0 to 100 %.");
            Replace(Enumerable.Range(0, Count).Select(i =>
            {
                var p = (double)i * cycles / Count % 1;
                return minimum + (maximum - minimum) * (Shape(shape, p, dutyCycle / 100) + 1) / 2;
            }).ToArray());
        }

        /// <summary>
        /// Makes the waveform of a bit stream ("1011 ..."): each bit the same number of samples, at the high or
        /// the low level.
        /// </summary>
        /// <exception cref="ArgumentException">No bits, or a character that is no bit.</exception>
        public void FromBits(string bits, double low, double high)
        {
            bits = new string((bits ?? string.Empty).Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (bits.Length == 0 || bits.Any(c => c != '0' && c != '1'))
                throw new ArgumentException("A bit stream is of 0s and 1s.", nameof(bits));
            Replace(Enumerable.Range(0, Count).Select(i => bits[(int)((long)i * bits.Length / Count)] == '1' ? high : low).ToArray());
        }

        /// <summary>Takes samples (a channel's, or a file's) as the waveform, at most the samples the generator takes.</summary>
        public void FromSamples(IReadOnlyList<double> samples)
        {
            if (samples == null || samples.Count == 0)
                throw new ArgumentException("There are no samples to take.", nameof(samples));
            var count = Math.Min(samples.Count, SignalGeneratorSettings.MaximumArbitrarySamples);
            Replace(Enumerable.Range(0, count).Select(i => Interpolate(samples, (double)i * (samples.Count - 1) / Math.Max(1, count - 1))).ToArray());
        }

        /// <summary>Puts the waveform back to front.</summary>
        public void FlipHorizontal() => Replace(Enumerable.Reverse(Samples).ToArray());

        /// <summary>Turns the waveform upside down about 0 V.</summary>
        public void FlipVertical() => Replace(Samples.Select(v => -v).ToArray());

        /// <summary>Stretches the waveform to fill the generator's ±2 V.</summary>
        public void Normalise()
        {
            double min = Samples.Min(), max = Samples.Max();
            if (max > min)
                Replace(Samples.Select(v => -SignalGeneratorSettings.MaximumVolts + (v - min) * 2 * SignalGeneratorSettings.MaximumVolts / (max - min)).ToArray());
        }

        public void Scale(double factor) => Replace(Samples.Select(v => v * factor).ToArray());

        public void Offset(double volts) => Replace(Samples.Select(v => v + volts).ToArray());

        /// <summary>Gives the waveform <paramref name="count"/> samples, read off the old ones.</summary>
        public void Resample(int count)
        {
            var old = Samples;
            Replace(Enumerable.Range(0, Check(count)).Select(i => Interpolate(old, (double)i * (old.Length - 1) / Math.Max(1, count - 1))).ToArray());
        }

        public void Clear() => Replace(new double[Count]);

        /// <summary>Writes the samples to a text file, one volts a line.</summary>
        public void Export(string path)
        {
            File.WriteAllLines(path, Samples.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        /// <summary>Reads a waveform from a text file: one volts a line (or separated by commas or semicolons); '#' starts a comment.</summary>
        /// <exception cref="FormatException">Text that is no number.</exception>
        public void Import(string path)
        {
            var values = File.ReadAllLines(path)
                .Select(line => line.Split('#')[0])
                .SelectMany(line => line.Split(new[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(text => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture))
                .ToList();
            FromSamples(values);
        }

        /// <summary>
        /// The generator's settings for the waveform: its peak-to-peak amplitude, its offset (the middle of its
        /// span) and its samples scaled to -1 to 1 about that middle.
        /// </summary>
        public void ApplyTo(SignalGeneratorSettings generator)
        {
            double min = Samples.Min(), max = Samples.Max();
            var half = (max - min) / 2;
            generator.ArbitraryWaveform = Samples.Select(v => half > 0 ? Math.Max(-1, Math.Min(1, (v - (max + min) / 2) / half)) : 0).ToArray();
            generator.Amplitude = max - min;
            generator.Offset = (max + min) / 2;
            generator.WaveType = SignalGeneratorWaveType.Arbitrary;
        }

        private static double Shape(AwgWaveShapeType shape, double p, double duty)
        {
            double x;
            switch (shape)
            {
                case AwgWaveShapeType.Sine: return Math.Sin(2 * Math.PI * p);
                case AwgWaveShapeType.Square: return p < duty ? 1 : -1;
                case AwgWaveShapeType.Triangle: return p < 0.5 ? 4 * p - 1 : 3 - 4 * p;
                case AwgWaveShapeType.RampUp: return 2 * p - 1;
                case AwgWaveShapeType.RampDown: return 1 - 2 * p;
                case AwgWaveShapeType.HalfSine: return p < 0.5 ? 2 * Math.Sin(2 * Math.PI * p) - 1 : -1;
                case AwgWaveShapeType.Gaussian: x = (p - 0.5) * 8; return 2 * Math.Exp(-x * x / 2) - 1;
                default: x = (p - 0.5) * 8 * Math.PI; return x == 0 ? 1 : Math.Sin(x) / x;
            }
        }

        private static double Interpolate(IReadOnlyList<double> samples, double at)
        {
            var i = Math.Min(samples.Count - 1, (int)Math.Floor(at));
            var next = Math.Min(samples.Count - 1, i + 1);
            return Limit(samples[i] + (samples[next] - samples[i]) * (at - i));
        }

        private static double Limit(double volts) => Math.Max(-SignalGeneratorSettings.MaximumVolts, Math.Min(SignalGeneratorSettings.MaximumVolts, volts));

        private static int Check(int count)
        {
            if (count < 2 || count > SignalGeneratorSettings.MaximumArbitrarySamples)
                throw new ArgumentOutOfRangeException(nameof(count), count, "The waveform takes 2 to " + SignalGeneratorSettings.MaximumArbitrarySamples + " samples.");
            return count;
        }

        private void Replace(double[] samples)
        {
            RecordUndo();
            Samples = samples.Select(Limit).ToArray();
            OnChanged();
        }

        private void Swap(Stack<double[]> from, Stack<double[]> to)
        {
            if (from.Count == 0)
                return;
            to.Push(Samples);
            Samples = from.Pop();
            OnChanged();
        }

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }
}
