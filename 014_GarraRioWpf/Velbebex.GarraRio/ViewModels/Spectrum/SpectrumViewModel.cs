using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Spectrum;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Spectrum
{
    /// <summary>What the spectrum's vertical axis shows across the capture's buffers.</summary>
    public enum SpectrumYAxisDisplayMode
    {
        /// <summary>The latest buffer's spectrum.</summary>
        Magnitude,

        /// <summary>The mean of the buffers' spectra.</summary>
        Average,

        /// <summary>The largest value of each bin over the buffers.</summary>
        PeakHold
    }

    public enum SpectrumAxisScale
    {
        Linear,
        Logarithmic
    }

    /// <summary>The unit of a logarithmic vertical axis.</summary>
    public enum SpectrumLogarithmicUnit
    {
        /// <summary>Decibels from 1 V RMS.</summary>
        DbV,

        /// <summary>Decibels from 0.7746 V RMS (1 mW in 600 Ω).</summary>
        DbU,

        /// <summary>Decibels from 1 mW in <see cref="SpectrumViewModel.DbmImpedance"/>.</summary>
        Dbm,

        /// <summary>Decibels from <see cref="SpectrumViewModel.ArbitraryDbReference"/>.</summary>
        ArbitraryDb
    }

    /// <summary>
    /// The spectrum view of a channel and its options: the bins, the window, the axes and their units, the zoom.
    /// The spectrum is made again on each capture, file loaded and change of the channel, bins, window or mode.
    /// </summary>
    public sealed partial class SpectrumViewModel : ViewModelBase
    {
        private readonly ScopeModel _scope;
        private string _channel = "A";
        private int _binCount = 1024;
        private SpectrumWindowFunction _windowFunction = SpectrumWindowFunction.Blackman;
        private SpectrumYAxisDisplayMode _yAxisDisplayMode;
        private SpectrumAxisScale _yAxisScale = SpectrumAxisScale.Logarithmic;
        private SpectrumLogarithmicUnit _logarithmicUnit;
        private double _dbmImpedance = 50;
        private double _arbitraryDbReference = 1;
        private SpectrumAxisScale _xAxisScale;
        private int _numberOfDecades = 4;
        private double _zoomStart;
        private double _zoomStop = double.NaN;
        private SpectrumResult _result;
        private double[] _values = new double[0];
        private WaveformBuffer _buffer;
        private double _collectionTime = double.NaN;
        private string _unit = "V";

        public SpectrumViewModel(DeviceController controller)
        {
            _scope = controller.ScopeModel;
            controller.ScopeModel.BufferAdded += buffer => AreaSynchronizer.OnMainThread(Refresh);
            controller.Reactive.Loader.AmResumeRequested += waveforms => AreaSynchronizer.OnMainThread(Refresh);
        }

        public IReadOnlyList<string> Channels => _scope.Channels.Select(settings => settings.Name).ToList();

        public string Channel
        {
            get => _channel;
            set => SetAndRefresh(ref _channel, value);
        }

        /// <summary>The bin counts offered: powers of two from 64 to 65536.</summary>
        public IReadOnlyList<int> BinCountChoices { get; } = Enumerable.Range(6, 11).Select(power => 1 << power).ToList();

        /// <summary>Bins from DC to half the sampling rate; the spectrum takes twice as many samples.</summary>
        public int BinCount
        {
            get => _binCount;
            set
            {
                if (!BinCountChoices.Contains(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A spectrum offers " + string.Join(", ", BinCountChoices) + " bins.");
                SetAndRefresh(ref _binCount, value);
            }
        }

        public IReadOnlyList<SpectrumWindowFunction> WindowFunctions { get; } = (SpectrumWindowFunction[])Enum.GetValues(typeof(SpectrumWindowFunction));

        public SpectrumWindowFunction WindowFunction
        {
            get => _windowFunction;
            set => SetAndRefresh(ref _windowFunction, value);
        }

        public IReadOnlyList<SpectrumYAxisDisplayMode> YAxisDisplayModes { get; } = (SpectrumYAxisDisplayMode[])Enum.GetValues(typeof(SpectrumYAxisDisplayMode));

        /// <summary>The scales each axis offers.</summary>
        public IReadOnlyList<SpectrumAxisScale> AxisScales { get; } = (SpectrumAxisScale[])Enum.GetValues(typeof(SpectrumAxisScale));

        public IReadOnlyList<SpectrumLogarithmicUnit> LogarithmicUnits { get; } = (SpectrumLogarithmicUnit[])Enum.GetValues(typeof(SpectrumLogarithmicUnit));

        public SpectrumYAxisDisplayMode YAxisDisplayMode
        {
            get => _yAxisDisplayMode;
            set => SetAndRefresh(ref _yAxisDisplayMode, value);
        }

        public SpectrumAxisScale YAxisScale
        {
            get => _yAxisScale;
            set => SetAndShow(ref _yAxisScale, value);
        }

        public SpectrumLogarithmicUnit LogarithmicUnit
        {
            get => _logarithmicUnit;
            set => SetAndShow(ref _logarithmicUnit, value);
        }

        /// <summary>The load dBm are counted in, in ohms.</summary>
        public double DbmImpedance
        {
            get => _dbmImpedance;
            set => SetAndShow(ref _dbmImpedance, value);
        }

        /// <summary>The RMS value arbitrary decibels are counted from.</summary>
        public double ArbitraryDbReference
        {
            get => _arbitraryDbReference;
            set => SetAndShow(ref _arbitraryDbReference, value);
        }

        public SpectrumAxisScale XAxisScale
        {
            get => _xAxisScale;
            set => SetProperty(ref _xAxisScale, value);
        }

        /// <summary>The decades a logarithmic frequency axis spans, up to the zoom's stop.</summary>
        public int NumberOfDecades
        {
            get => _numberOfDecades;
            set => SetProperty(ref _numberOfDecades, Math.Max(1, value));
        }

        /// <summary>The lowest frequency shown, in hertz.</summary>
        public double ZoomStart
        {
            get => _zoomStart;
            set => SetProperty(ref _zoomStart, value);
        }

        /// <summary>The highest frequency shown; NaN shows up to half the sampling rate.</summary>
        public double ZoomStop
        {
            get => _zoomStop;
            set => SetProperty(ref _zoomStop, value);
        }

        /// <summary>
        /// The frequencies a graph spans across, the spectrum reaching <paramref name="highest"/>: from the zoom's
        /// start to its stop (NaN: <paramref name="highest"/>), on the logarithmic scale no lower than
        /// <see cref="NumberOfDecades"/> below the stop.
        /// </summary>
        public (double Start, double End) FrequencySpan(double highest)
        {
            var stop = double.IsNaN(ZoomStop) ? highest : ZoomStop;
            return (XAxisScale == SpectrumAxisScale.Logarithmic ? Math.Max(ZoomStart, stop / Math.Pow(10, NumberOfDecades)) : ZoomStart, stop);
        }

        /// <summary>Whether the dBm load is asked for: the unit is dBm.</summary>
        public bool IsDbmUnit => LogarithmicUnit == SpectrumLogarithmicUnit.Dbm;

        /// <summary>Whether the horizontal axis is in frequency (the spectrum view's always is).</summary>
        public bool HasFrequencyAxisScale => true;

        public bool IsLogarithmicVerticalScaleEnabled => YAxisScale == SpectrumAxisScale.Logarithmic;

        /// <summary>The unit of <see cref="Values"/>.</summary>
        public string ValueUnit => !IsLogarithmicVerticalScaleEnabled ? _unit
            : LogarithmicUnit == SpectrumLogarithmicUnit.DbV ? "dBV"
            : LogarithmicUnit == SpectrumLogarithmicUnit.DbU ? "dBu"
            : LogarithmicUnit == SpectrumLogarithmicUnit.Dbm ? "dBm" : "dB";


        /// <summary>The time the spectrum's samples span, in seconds (the current settings' collection time).</summary>
        public double CollectionTime
        {
            get => _collectionTime;
            private set => SetProperty(ref _collectionTime, value);
        }

        /// <summary>The spectrum in RMS amplitudes (by the display mode); null without a capture of the channel.</summary>
        public SpectrumResult Result
        {
            get => _result;
            private set
            {
                _result = value;
                ConvertValues();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Values));
                RaisePropertyChanged(nameof(ValueUnit));
            }
        }

        /// <summary>Each bin's value in the vertical axis's unit; empty without a spectrum.</summary>
        public double[] Values => _values;

        /// <summary>
        /// The spectrum as a graph draws it: a sample a bin, the bins' width apart (hertz across), in the vertical
        /// axis's unit; null without a spectrum.
        /// </summary>
        public WaveformBuffer Buffer => _buffer;

        /// <summary>The span (±) a graph shows the values over: the largest finite value's size.</summary>
        public double Range => Values.Where(value => !double.IsInfinity(value)).Select(Math.Abs).DefaultIfEmpty(1).Max();

        public void Refresh()
        {
            var buffers = (_scope.Waveform?.Buffers ?? Enumerable.Empty<WaveformBuffer>())
                .Where(buffer => buffer.Channels.Any(channel => channel.Name == Channel)).ToList();
            if (buffers.Count == 0)
            {
                CollectionTime = double.NaN;
                Result = null;
                return;
            }

            if (YAxisDisplayMode == SpectrumYAxisDisplayMode.Magnitude)
                buffers = buffers.Skip(buffers.Count - 1).ToList();
            var spectra = buffers.Select(buffer => SpectrumCalculator.Compute(
                buffer.Channels.First(channel => channel.Name == Channel).Samples, buffer.SampleInterval, BinCount, WindowFunction)).ToList();
            var latest = buffers[buffers.Count - 1];
            _unit = latest.Channels.First(channel => channel.Name == Channel).Unit;
            CollectionTime = 2 * BinCount * latest.SampleInterval;
            var magnitudes = Enumerable.Range(0, BinCount).Select(bin => YAxisDisplayMode == SpectrumYAxisDisplayMode.PeakHold
                ? spectra.Max(spectrum => spectrum.Magnitudes[bin])
                : spectra.Average(spectrum => spectrum.Magnitudes[bin])).ToArray();
            Result = new SpectrumResult(spectra[spectra.Count - 1].BinWidth, magnitudes);
        }

        /// <summary>
        /// Puts the spectrum in the vertical axis's unit once, for <see cref="Values"/> and <see cref="Buffer"/>,
        /// which a graph reads for each sample it draws.
        /// </summary>
        private void ConvertValues()
        {
            _values = Result?.Magnitudes.Select(ToAxisUnit).ToArray() ?? new double[0];
            _buffer = Result == null ? null : new WaveformBuffer(Result.BinWidth, 0, new[] { new ChannelSamples(Channel, ValueUnit, _values) });
        }

        /// <summary>An RMS amplitude in the vertical axis's unit.</summary>
        private double ToAxisUnit(double rms)
        {
            if (!IsLogarithmicVerticalScaleEnabled)
                return rms;
            switch (LogarithmicUnit)
            {
                case SpectrumLogarithmicUnit.DbU:
                    return 20 * Math.Log10(rms / 0.7746);
                case SpectrumLogarithmicUnit.Dbm:
                    return 10 * Math.Log10(rms * rms / DbmImpedance / 1e-3);
                case SpectrumLogarithmicUnit.ArbitraryDb:
                    return 20 * Math.Log10(rms / ArbitraryDbReference);
                default:
                    return 20 * Math.Log10(rms);
            }
        }

        private void SetAndRefresh<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (SetProperty(ref field, value, propertyName))
                Refresh();
        }

        /// <summary>Sets an option of the vertical axis: the values are shown again in its unit.</summary>
        private void SetAndShow<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref field, value, propertyName))
                return;
            ConvertValues();
            RaisePropertyChanged(nameof(IsDbmUnit));
            RaisePropertyChanged(nameof(IsLogarithmicVerticalScaleEnabled));
            RaisePropertyChanged(nameof(ValueUnit));
            RaisePropertyChanged(nameof(Values));
        }
    }
}
