/*
 * Holds the options for spectrum analysis: the filter kind and its thresholds, FFT bin count,
 * window, SPL weighting, acceleration unit, scan time, maximum frequency of interest and harmonic
 * marker count. A setter that changes a value raises AdvancedOptionsChanged with this instance.
 * Filter changes set FilterChanged, unit changes set GScaleChanged, and weighting changes set
 * SplWeightingChanged; the class sets these flags but never clears them. The constructor fills
 * every field through Reset, either from XML or from plain defaults. SaveXML and LoadXml
 * round-trip the values through an AdvancedOptions element, and GetFilterParameters reduces the
 * four filter flags to one FilterParameters.
 */
using System;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.AnalyserUnit;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.FilterController;
using Velbebex.Automotive.DSP.Spectrum;
using Velbebex.Common;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class AdvancedOptions
    {
        /// <summary>
        /// LoadDefaults pairs this value with the unit that FrequencyUnitFactory creates from 'f'.
        /// LoadXml uses it as the fallback when the MaxFreqOfInterest feature is absent.
        /// </summary>
        public const int DefaultMaxFrequency = 200;
        readonly IFeaturesLookupBehaviour featuresLookup;

        private const int DefaultScanTimeIndex = 3;
        /// <summary>
        /// ScanTime indexes this array with scanTimeIndex, so the default index 3 gives 2.1.
        /// LoadXml resets stored indexes outside 0 to 4, which matches the five entries. The
        /// ScanTimeIndex setter does not check the range, so callers must keep the index within 0
        /// to 4.
        /// </summary>
        private readonly float[] ScanTimes = { (float)0.27, (float)0.53, 1.1f, 2.1f, 4.2f };

        #region Default Windows
        /// <summary>
        /// Default values for Advanced Options
        /// </summary>

        private const int DefaultFreqThreshold = 15;
        private const int DefaultHarmonicMarkerCount = 5;
        private const bool DefaultLowpass = false;
        private const bool DefaultHighpass = false;
        private const bool DefaultBandpass = false;
        private const bool DefaultBandReject = false;
        private const WindowType DefaultWindowType = WindowType.NoWindow;
        /// <summary>
        /// The value is 524288. LoadXml accepts a stored FFTBinCount only from this value divided
        /// by 16, which is 32768, up to 524288.
        /// </summary>
        private const int DefaultSubSampleBlockSize = 32768 * 16;
        private const SPLWeighting DefaultSPLWeighting = SPLWeighting.DbF;
        private const AccelerationUnitType DefaultGScale = AccelerationUnitType.G;
        private const int FilterSize = 10000;
        /// <summary>
        /// This object is exposed as Lock. The MaxFrequencyOfInterest and ScanTimeIndex setters
        /// hold it while they compare, assign and raise the event.
        /// </summary>
        private readonly object syncLock = new object();

        private bool _lowpass;		// low pass filter applied
        private bool _highpass;		// high pass filter applied
        private bool _bandpass;		// band pass filter applied
        private bool _bandreject;	// band reject filter applied
        private int _lowThreshold;
        private int _highThreshold;
        private int _fftBinCount;
        private WindowType _window;
        private FrequencyValue maxFrequencyOfInterest;
        private int _harmonicMarkerCount;
        private SPLWeighting _splWeighting;
        private AccelerationUnitType _accelerationUnit;
        /// <summary>
        /// FilterChanged is set by the filter enables, by FilterType, and by threshold changes
        /// while a filter is on. It stays true until a caller assigns false.
        /// </summary>
        private bool filterChanged;
        private bool gScaleChanged;
        private int scanTimeIndex;

        /// <summary>
        /// OnAdvancedOptionsChanged raises this event synchronously. LoadXml raises it as well, but
        /// LoadDefaults and DeepClone do not.
        /// </summary>
        public event Action<AdvancedOptions> AdvancedOptionsChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Reset runs before any handler can subscribe, so the event that LoadXml raises during
        /// construction reaches no one.
        /// </summary>
        public AdvancedOptions(IFeaturesLookupBehaviour aFeaturesLookupBehavior)
        {
            featuresLookup = aFeaturesLookupBehavior;
            Reset();
        }
        #endregion

        #region Properties

        public object Lock => syncLock;

        /// <summary>
        /// Only the SplWeighting setter sets this flag, and only when the weighting actually
        /// changes.
        /// </summary>
        public bool SplWeightingChanged { get; set; }

        public SPLWeighting SplWeighting
        {
            get { return _splWeighting; }
            set
            {
                if (_splWeighting != value)
                {
                    _splWeighting = value;
                    SplWeightingChanged = true;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        /// <summary>
        /// A change of unit sets GScaleChanged before the event fires, so handlers already see the
        /// flag.
        /// </summary>
        public AccelerationUnitType AccelerationUnitType
        {
            get { return _accelerationUnit; }
            set
            {
                if (_accelerationUnit != value)
                {
                    _accelerationUnit = value;
                    GScaleChanged = true;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public bool FilterChanged
        {
            get { return filterChanged; }
            set { filterChanged = value; }
        }

        public bool GScaleChanged
        {
            get { return gScaleChanged; }
            set { gScaleChanged = value; }
        }

        /// <summary>
        /// This property is write-only. It clears all four filter flags, then sets the one that
        /// matches the value. Any other Filter value, such as NoFilter, leaves all four off. Unlike
        /// the single enables, it marks FilterChanged and raises the event even when the same
        /// filter is set again.
        /// </summary>
        public Filter FilterType
        {
            set
            {
                FilterChanged = true;
                _lowpass = _highpass = _bandpass = _bandreject = false;
                switch (value)
                {
                    case Filter.Lowpass:
                        _lowpass = true;
                        break;
                    case Filter.Highpass:
                        _highpass = true;
                        break;
                    case Filter.Bandpass:
                        _bandpass = true;
                        break;
                    case Filter.BandReject:
                        _bandreject = true;
                        break;
                }

                OnAdvancedOptionsChanged();
            }
        }

        /// <summary>
        /// The four enables are independent and may be on together. GetFilterParameters decides
        /// which combination takes effect.
        /// </summary>
        public bool LowpassEnable
        {
            get { return _lowpass; }
            set
            {
                if (_lowpass != value)
                {
                    FilterChanged = true;
                    _lowpass = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public bool HighpassEnable
        {
            get { return _highpass; }
            set
            {
                if (_highpass != value)
                {
                    FilterChanged = true;
                    _highpass = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public bool BandpassEnable
        {
            get { return _bandpass; }
            set
            {
                if (_bandpass != value)
                {
                    FilterChanged = true;
                    _bandpass = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public bool BandRejectEnable
        {
            get { return _bandreject; }
            set
            {
                if (_bandreject != value)
                {
                    FilterChanged = true;
                    _bandreject = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public int LowThreshold
        {
            get { return _lowThreshold; }
            set
            {
                if (_lowThreshold != value)
                {
                    // A threshold change marks the filter as changed only while some filter is
                    // enabled. Otherwise the flag keeps its current value.
                    FilterChanged = FilterChanged || (HighpassEnable || LowpassEnable || BandRejectEnable || BandpassEnable );
                    _lowThreshold = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public int HighThreshold
        {
            get { return _highThreshold; }
            set
            {
                if (_highThreshold != value)
                {
                    FilterChanged = FilterChanged || (HighpassEnable || LowpassEnable || BandRejectEnable || BandpassEnable );
                    _highThreshold = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        /// <summary>
        /// This setter accepts any value. The 32768 to 524288 range check is applied only by
        /// LoadXml.
        /// </summary>
        public int FftCount
        {
            get { return _fftBinCount; }
            set
            {
                if (_fftBinCount != value)
                {
                    _fftBinCount = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public WindowType Window
        {
            get { return _window; }
            set
            {
                if (_window != value)
                {
                    _window = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        /// <summary>
        /// FrequencyValue.Equals needs the same unit symbol and the same converted value. Setting
        /// the same frequency in another unit therefore counts as a change and raises the event.
        /// The handlers run while Lock is held.
        /// </summary>
        public FrequencyValue MaxFrequencyOfInterest
        {
            get { return maxFrequencyOfInterest; }
            set
            {
                lock (Lock)
                {
                    if (!maxFrequencyOfInterest.Equals(value))
                    {
                        maxFrequencyOfInterest = value;
                        OnAdvancedOptionsChanged();
                    }
                }
            }
        }

        public int HarmonicMarkerCount
        {
            get { return _harmonicMarkerCount; }
            set
            {
                // Equals on an int behaves like !=, so the event fires only on a real change.
                if (!_harmonicMarkerCount.Equals(value))
                {
                    _harmonicMarkerCount = value;
                    OnAdvancedOptionsChanged();
                }
            }
        }

        public float ScanTime => ScanTimes[scanTimeIndex];

        public float MinScanTime => ScanTimes[0];

        /// <summary>
        /// The compare, the assignment and the event all run under Lock, so two threads cannot both
        /// see a change for the same value.
        /// </summary>
        public int ScanTimeIndex
        {
            get=> scanTimeIndex;
            set
            {
                lock (Lock)
                {
                    if (scanTimeIndex != value)
                    {
                        scanTimeIndex = value;
                        OnAdvancedOptionsChanged();
                    }
                }
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Only a FeaturesLookupBehaviour instance leads to LoadXml(null). That call consults the
        /// FeaturesLookup singleton for MaxFreqOfInterest and FFTBinCount and raises the event. Any
        /// other lookup gets LoadDefaults, with a fixed 200 and no event.
        /// </summary>
        public void Reset()
        {
            if (featuresLookup is FeaturesLookupBehaviour)
            {
                LoadXml(null);
            }
            else
            {
                LoadDefaults();
            }
        }

        /// <summary>
        /// The checks run in priority order, and the first match wins. Band reject comes first,
        /// then band pass, each used only when LowThreshold is below HighThreshold. Next come low
        /// and high pass together with LowThreshold above HighThreshold, then lowpass alone, then
        /// highpass alone. Otherwise the result is NoFilter. For example, band reject on with
        /// thresholds 500 and 100 falls through to the later checks. Low and high pass both on with
        /// Low 100 and High 500 gives NoFilter.
        /// </summary>
        public FilterParameters GetFilterParameters()
        {
            if (BandRejectEnable)
            {
                if (LowThreshold < HighThreshold)
                {
                    return new FilterParameters(Filter.BandReject, LowThreshold, HighThreshold);
                }
            }

            if (BandpassEnable)
            {
                if (LowThreshold < HighThreshold)
                {
                    return new FilterParameters(Filter.Bandpass, LowThreshold, HighThreshold);
                }
            }

            // When lowpass is at 500 and highpass at 100, the pass band runs from 100 to 500. The
            // result is Bandpass(100, 500), with the thresholds swapped into lower-then-upper
            // order.
            if (LowpassEnable && HighpassEnable && LowThreshold > HighThreshold)
            {
                return new FilterParameters(Filter.Bandpass, HighThreshold, LowThreshold);
            }

            if (LowpassEnable && !HighpassEnable)
            {
                // Lowpass uses LowThreshold as its cut-off, and highpass below uses HighThreshold.
                // The unused bound is passed as 0.
                return new FilterParameters(Filter.Lowpass, LowThreshold, 0);
            }

            if (HighpassEnable && !LowpassEnable)
            {
                return new FilterParameters(Filter.Highpass, 0, HighThreshold);
            }


            return new FilterParameters(Filter.NoFilter, 0, 0);
        }

        /// <summary>
        /// The element names written here are the ones LoadXml reads back, apart from FilterSize.
        /// The frequency unit is stored as the byte of its SaveID, and LoadXml turns it back into a
        /// char for FrequencyUnitFactory.
        /// </summary>
        public void SaveXML(XmlWriter writer)
        {
            //AdvancedOptions
            writer.WriteStartElement("AdvancedOptions");
            XmlHelper.WriteNode(writer, "LowThreshold", _lowThreshold);
            XmlHelper.WriteNode(writer, "HighThreshold", _highThreshold);
            XmlHelper.WriteNode(writer, "FilterSize", FilterSize);
            XmlHelper.WriteNode(writer, "LowPassActive", _lowpass);
            XmlHelper.WriteNode(writer, "HighPassActive", _highpass);
            XmlHelper.WriteNode(writer, "BandPassActive", _bandpass);
            XmlHelper.WriteNode(writer, "BandRejectActive", _bandreject);
            XmlHelper.WriteNode(writer, "WindowType", (int)Window);
            XmlHelper.WriteNode(writer, "FFTBinCount", _fftBinCount);
            XmlHelper.WriteNode(writer, "scantime", scanTimeIndex);
            XmlHelper.WriteNode(writer, "SplWeighting", (int)_splWeighting);
            XmlHelper.WriteNode(writer, "GScale", (int)_accelerationUnit);
            XmlHelper.WriteNode(writer, "MaxFreqOfInterest", maxFrequencyOfInterest.Frequency);
            XmlHelper.WriteNode(writer, "FrequencyUnits", (byte)maxFrequencyOfInterest.Units.SaveID);
            XmlHelper.WriteNode(writer, "HarmonicMarkerCount", _harmonicMarkerCount);
            writer.WriteEndElement();
        }

        /// <summary>
        /// This method assigns the fields directly. It raises no event and sets no change flags.
        /// </summary>
        public void LoadDefaults()
        {
            _lowThreshold = DefaultFreqThreshold;
            _highThreshold = DefaultFreqThreshold;
            _lowpass = DefaultLowpass;
            _highpass = DefaultHighpass;
            _bandpass = DefaultBandpass;
            _bandreject = DefaultBandReject;
            _window = DefaultWindowType;
            _fftBinCount = DefaultSubSampleBlockSize;
            _splWeighting = DefaultSPLWeighting;
            scanTimeIndex = DefaultScanTimeIndex;
            _accelerationUnit = DefaultGScale;
            maxFrequencyOfInterest = new FrequencyValue(DefaultMaxFrequency, FrequencyUnitFactory.Create('f'));
            _harmonicMarkerCount = DefaultHarmonicMarkerCount;
        }

        /// <summary>
        /// The element passed in must be the parent of the AdvancedOptions child. With null, the
        /// null-conditional skips the lookup, and every ReadNode call receives a null node and its
        /// default. Fields are assigned directly, so the change flags stay as they were, and the
        /// event is raised once at the end.
        /// </summary>
        public void LoadXml(XmlNode element)
        {
            var advancedOptions = element?.SelectSingleNode("AdvancedOptions");

            _lowThreshold = XmlHelper.ReadNode(advancedOptions, "LowThreshold", DefaultFreqThreshold);
            _highThreshold = XmlHelper.ReadNode(advancedOptions, "HighThreshold", DefaultFreqThreshold);
            _lowpass = XmlHelper.ReadNode(advancedOptions, "LowPassActive", DefaultLowpass);
            _highpass = XmlHelper.ReadNode(advancedOptions, "HighPassActive", DefaultHighpass);
            _bandpass = XmlHelper.ReadNode(advancedOptions, "BandPassActive", DefaultBandpass);
            _bandreject = XmlHelper.ReadNode(advancedOptions, "BandRejectActive", DefaultBandReject);
            _window = (WindowType)XmlHelper.ReadNode(advancedOptions, "WindowType", (int)DefaultWindowType);
            _fftBinCount = XmlHelper.ReadNode(advancedOptions, "FFTBinCount", DefaultSubSampleBlockSize);
            _splWeighting = (SPLWeighting)XmlHelper.ReadNode(advancedOptions, "SplWeighting", (int)DefaultSPLWeighting);
            _accelerationUnit = (AccelerationUnitType)XmlHelper.ReadNode(advancedOptions, "GScale", (int)DefaultGScale);
            _harmonicMarkerCount = XmlHelper.ReadNode(advancedOptions, "HarmonicMarkerCount", DefaultHarmonicMarkerCount);

            // A stored integer that matches no AccelerationUnitType member is replaced by G.
            if (!Enum.IsDefined(typeof(AccelerationUnitType), _accelerationUnit))
                _accelerationUnit = AccelerationUnitType.G;

            // This local is the FeaturesLookup singleton, not the featuresLookup field passed to
            // the constructor.
            var featuresLookup = FeaturesLookup.GetInstance();
            var maxOfInterest = featuresLookup.GetFeatureInt("MaxFreqOfInterest", DefaultMaxFrequency);
            // A stored value takes precedence. The feature value, which falls back to 200, is used
            // only when the element lacks MaxFreqOfInterest.
            var maxFrequencyOfInterestFrequency = XmlHelper.ReadNode(advancedOptions, "MaxFreqOfInterest", maxOfInterest);
            scanTimeIndex = XmlHelper.ReadNode(advancedOptions, "scantime", DefaultScanTimeIndex);

            // A stored count of 1024 is below 32768, so the FFTBinCount feature is used instead,
            // with a default of 524288. That replacement value is not range-checked again.
            if ((_fftBinCount < DefaultSubSampleBlockSize / 16) || (_fftBinCount  > DefaultSubSampleBlockSize))
                _fftBinCount = featuresLookup.GetFeatureInt("FFTBinCount", DefaultSubSampleBlockSize);

            if ((scanTimeIndex < 0) || (scanTimeIndex > 4))
                scanTimeIndex = DefaultScanTimeIndex;

            // Thresholds must lie between 15 and 20000. A stored 5 or 25000 becomes 15.
            if ((_lowThreshold < DefaultFreqThreshold) || (_lowThreshold > 20000))
                _lowThreshold = DefaultFreqThreshold;
            if ((_highThreshold < DefaultFreqThreshold) || (_highThreshold > 20000))
                _highThreshold = DefaultFreqThreshold;

            var maxFrequencyOfInterestFrequencyUnits = FrequencyUnitFactory.Create((char)XmlHelper.ReadNode(advancedOptions, "FrequencyUnits", (byte)'f'));
            maxFrequencyOfInterest = new FrequencyValue(maxFrequencyOfInterestFrequency, maxFrequencyOfInterestFrequencyUnits);

            OnAdvancedOptionsChanged();
        }

        /// <summary>
        /// The constructor runs Reset first, and the initializer then overwrites the copied fields.
        /// The clone gets its own lock and no subscribers. FilterChanged, GScaleChanged and
        /// SplWeightingChanged are not copied and start false. The FrequencyValue is copied, but
        /// the copy shares its unit object.
        /// </summary>
        public AdvancedOptions DeepClone()
        {
            return new AdvancedOptions(featuresLookup)
            {
                _lowpass = _lowpass,
                _highpass = _highpass,
                _bandpass = _bandpass,
                _bandreject = _bandreject,
                _lowThreshold = _lowThreshold,
                _highThreshold = _highThreshold,
                _fftBinCount = _fftBinCount,
                _window = _window,
                maxFrequencyOfInterest = maxFrequencyOfInterest.DeepClone(),
                _harmonicMarkerCount = _harmonicMarkerCount,
                _splWeighting = _splWeighting,
                _accelerationUnit = _accelerationUnit,
                scanTimeIndex = scanTimeIndex,
                AdvancedOptionsChanged = null
            };
        }

        #endregion

        #region Private Methods

        private void OnAdvancedOptionsChanged()
        {
            AdvancedOptionsChanged?.Invoke(this);
        }


        #endregion
    }
}
