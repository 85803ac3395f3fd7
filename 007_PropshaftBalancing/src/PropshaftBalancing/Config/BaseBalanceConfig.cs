/*
 * Holds the settings shared by every balance configuration and raises PropertyChanged when a
 * setter actually changes a value. The XmlInclude list lets XmlSerializer write and read each
 * listed subclass through this base type. Subclasses add weight-style and phase settings and raise
 * their own notifications through the protected OnPropertyChanged. The factory picks placement and
 * analyser types from the interfaces these subclasses implement.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PropshaftBalancing.Config
{
    /// <summary>
    /// When a new configuration subclass is added, it also has to be listed here, or XmlSerializer
    /// cannot handle it through this base type.
    /// </summary>
    [XmlInclude(typeof(NutNoPhaseBalanceConfig))]
    [XmlInclude(typeof(FreeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(JubileeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(NutBalancingConfig))]
    [XmlInclude(typeof(NutStrobeBalancingConfig))]
    [XmlInclude(typeof(FreeStrobeBalanceConfig))]
    [XmlInclude(typeof(JubileeStrobeBalanceConfig))]
    [XmlInclude(typeof(DualNutStrobeBalancingConfig))]
    public class BaseBalanceConfig : Interfaces.IBalanceConfig, INotifyPropertyChanged, IHasDescription
    {
        private double[] _availableWeights;
        private string _description;
        private int _desiredRPM;
        private int _desiredRPMRange;
        private double _inbalanceHighThresh;
        private double _inbalanceLowThresh;
        private int _numberOfCaptures;
        private double _trialWeight;
        private WeightStyle _weightStyle;
        private Interfaces.ImbalanceMagUnit _magUnit;
        private Interfaces.ImbalanceAngleUnit _angleUnit;
        private double _diameter;
        private Interfaces.NumberingDirection _numberingDirection;
        /// <summary>
        /// Magnitude defaults to grams and angle to degrees. No handler can be attached yet, so
        /// these settings raise no event.
        /// </summary>
        public BaseBalanceConfig()
        {
            MagUnit = Interfaces.ImbalanceMagUnit.Grams;
            AngleUnit = Interfaces.ImbalanceAngleUnit.Degrees;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ImageBytes and ShowDirectionOfRotation are plain auto-properties and never raise
        /// PropertyChanged.
        /// </summary>
        public byte[] ImageBytes { get; set; }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public virtual WeightStyle WeightStyle
        {
            get
            {
                return _weightStyle;
            }
            set
            {
                if (value == _weightStyle) return;
                _weightStyle = value;
                OnPropertyChanged("WeightStyle");
            }
        }

        public double[] AvailableWeights
        {
            get
            {
                return _availableWeights;
            }
            set
            {
                // Arrays are compared by reference here. Assigning a new array with the same
                // contents still notifies, while changing elements of the current array does not.
                if (Equals(value, _availableWeights)) return;
                _availableWeights = value;
                OnPropertyChanged("AvailableWeights");
            }
        }

        public double TrialWeight
        {
            get
            {
                return _trialWeight;
            }
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
                // event.
                if (value.Equals(_trialWeight)) return;
                _trialWeight = value;
                OnPropertyChanged("TrialWeight");
            }
        }

        public int DesiredRPM
        {
            get
            {
                return _desiredRPM;
            }
            set
            {
                if (value == _desiredRPM) return;
                _desiredRPM = value;
                OnPropertyChanged("DesiredRPM");
            }
        }

        public int DesiredRPMRange
        {
            get
            {
                return _desiredRPMRange;
            }
            set
            {
                if (value == _desiredRPMRange) return;
                _desiredRPMRange = value;
                OnPropertyChanged("DesiredRPMRange");
            }
        }

        public double InbalanceLowThresh
        {
            get
            {
                return _inbalanceLowThresh;
            }
            set
            {
                if (value.Equals(_inbalanceLowThresh)) return;
                _inbalanceLowThresh = value;
                OnPropertyChanged("InbalanceLowThresh");
            }
        }

        public int NumberOfCaptures
        {
            get { return _numberOfCaptures; }
            set
            {
                if (value == _numberOfCaptures) return;
                _numberOfCaptures = value;
                OnPropertyChanged("NumberOfCaptures");
            }
        }

        public double InbalanceHighThresh
        {
            get
            {
                return _inbalanceHighThresh;
            }
            set
            {
                if (value.Equals(_inbalanceHighThresh)) return;
                _inbalanceHighThresh = value;
                OnPropertyChanged("InbalanceHighThresh");
            }
        }

        public Interfaces.ImbalanceMagUnit MagUnit
        {
            get { return _magUnit; }
            set
            {
                if (value == _magUnit) return;
                _magUnit = value;
                OnPropertyChanged("MagUnit");
            }
        }
        public Interfaces.ImbalanceAngleUnit AngleUnit
        {
            get { return _angleUnit; }
            set
            {
                if (value == _angleUnit) return;
                _angleUnit = value;
                OnPropertyChanged("AngleUnit");
            }
        }
        public double Diameter
        {
            get { return _diameter; }
            set
            {
                if (value.Equals(_diameter)) return;
                _diameter = value;
                OnPropertyChanged("Diameter");
            }
        }

        /// <summary>
        /// Stored only through Diameter. Setting 314.159 stores a diameter of about 100 and raises
        /// the "Diameter" notification, not "Circumference".
        /// </summary>
        public double Circumference
        {
            get { return Math.PI * Diameter; }
            set { Diameter = value / Math.PI; }
        }
        public Interfaces.NumberingDirection NumberingDirection
        {
            get { return _numberingDirection; }
            set
            {
                if (value == _numberingDirection) return;
                _numberingDirection = value;
                OnPropertyChanged("NumberingDirection");
            }
        }

        public bool ShowDirectionOfRotation { get; set; }

        public override string ToString()
        {
            // Returns null when no description is set.
            return Description;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the setter's thread.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
