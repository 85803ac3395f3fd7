using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BalancingLibrary.Config.Interfaces;

namespace BalancingLibrary.Config
{
    /// <summary>
    /// This base class defines how all of the program will saved to xml and
    /// shared between the programs.
    /// 
    /// If there needs to be a new config type then add a new xml include
    /// type and have that derived type also derive from IBalanceConfig interface
    /// </summary>
    [XmlInclude(typeof(NutBalancingConfig))]
    [XmlInclude(typeof(JubileeStrobeBalanceConfig))]
    [XmlInclude(typeof(NutNoPhaseBalanceConfig))]
    [XmlInclude(typeof(DualNutStrobeBalancingConfig))]
    [XmlInclude(typeof(JubileeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(FreeStrobeBalanceConfig))]
    [XmlInclude(typeof(FreeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(NutStrobeBalancingConfig))]
    public class BaseBalanceConfig : IBalanceConfig, INotifyPropertyChanged, IHasDescription
    {
        #region Private fields

        /// <summary>
        /// Null until set or loaded from XML; readers must allow for that.
        /// </summary>
        private double[] _availableWeights;
        private string _description;
        private int _desiredRPM;
        private int _desiredRPMRange;
        private double _inbalanceHighThresh;
        private double _inbalanceLowThresh;
        private int _numberOfCaptures;
        private double _trialWeight;
        private WeightStyle _weightStyle;
        
        #endregion

        /// <summary>
        /// Default Constructor of Base Balance Config
        /// </summary>
        public BaseBalanceConfig()
        {
            // XmlSerializer runs this constructor before reading elements, so these units remain
            // the defaults when the XML leaves them out. The setters may call the virtual
            // OnPropertyChanged before a derived constructor body has run.
            MagUnit = ImbalanceMagUnit.Grams;
            AngleUnit = ImbalanceAngleUnit.Degrees;
        }

        /// <summary>
        /// Bytes array containing the Image we want to show on the 3D dash
        /// </summary>
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Description of the test config
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                // String == compares contents, so assigning an equal string raises no change.
                if(value==_description) return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Style of the weights used to represent the inbalance
        /// </summary>
        public virtual WeightStyle WeightStyle
        {
            get { return _weightStyle; }
            set
            {
                if(value==_weightStyle) return;
                _weightStyle = value;
                OnPropertyChanged("WeightStyle");
            }
        }

        /// <summary>
        /// Available weights for the specified weight style
        /// </summary>
        public double[] AvailableWeights
        {
            get { return _availableWeights; }
            set
            {
                // Equals on arrays compares references, so a new array with the same contents
                // still raises a change, while editing elements of the stored array in place
                // raises nothing.
                if(Equals(value, _availableWeights)) return;
                _availableWeights = value;
                OnPropertyChanged("AvailableWeights");
            }
        }

        /// <summary>
        /// The weight used for the initial spin
        /// </summary>
        public double TrialWeight
        {
            get { return _trialWeight; }
            set 
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN twice raises only one
                // change, whereas == would treat every NaN as new.
                if(value.Equals(_trialWeight)) return;
                _trialWeight = value;
                OnPropertyChanged("TrialWeight");
            }
        }

        /// <summary>
        /// the RPM that we are trying to reach
        /// </summary>
        public int DesiredRPM
        {
            get { return _desiredRPM; }
            set
            {
                // The guard keeps a repeated assignment from raising a change, which the other
                // setters follow as well.
                if(value==_desiredRPM) return;
                _desiredRPM = value;
                OnPropertyChanged("DesiredRPM");
            }
        }

        /// <summary>
        /// The range around the desired RPM. DesiredRPM+/-DesiredRPMRange
        /// </summary>
        public int DesiredRPMRange
        {
            get { return _desiredRPMRange; }
            set
            {
                if(value==_desiredRPMRange) return;
                _desiredRPMRange = value;
                OnPropertyChanged("DesiredRPMRange");
            }
        }

        /// <summary>
        /// This is the area that we need to make sure that the engine is balanced to, 
        /// if it falls outside of this area then the balanceing is incomplete
        /// </summary>
        public double InbalanceLowThresh
        {
            get { return _inbalanceLowThresh; }
            set
            {
                if(value.Equals(_inbalanceLowThresh)) return;
                _inbalanceLowThresh = value;
                OnPropertyChanged("InbalanceLowThresh");
            }
        }

        /// <summary>
        /// The number of capture
        /// </summary>
        public int NumberOfCaptures
        {
            get { return _numberOfCaptures; }
            set
            {
                if(value==_numberOfCaptures) return;
                _numberOfCaptures = value;
                OnPropertyChanged("NumberOfCaptures");
            }
        }

        /// <summary>
        /// If the engine has a fault inbalance greater then this it will not read upon the dash
        /// </summary>
        public double InbalanceHighThresh
        {
            get { return _inbalanceHighThresh; }
            set
            {
                if(value.Equals(_inbalanceHighThresh)) return;
                _inbalanceHighThresh = value;
                OnPropertyChanged("InbalanceHighThresh");
            }
        }

        /// <summary>
        /// Unit fields sit beside their properties and are serialized through the public properties
        /// only.
        /// </summary>
        private ImbalanceMagUnit _magUnit;

        /// <summary>
        /// Currently wanted unit of the imbalance magnitude
        /// </summary>
        public ImbalanceMagUnit MagUnit
        {
            get { return _magUnit; }
            set
            {
                if(value==_magUnit) return;
                _magUnit = value;
                OnPropertyChanged("MagUnit");
            }
        }

        private ImbalanceAngleUnit _angleUnit;

        /// <summary>
        /// Currently wanted unit of angle, either degree clock or circumference clock
        /// </summary>
        public ImbalanceAngleUnit AngleUnit
        {
            get { return _angleUnit; }
            set
            {
                if(value==_angleUnit) return;
                _angleUnit = value;
                OnPropertyChanged("AngleUnit");
            }
        }

        private double _diameter;

        /// <summary>
        /// Diameter of the gauge object
        /// </summary>
        public double Diameter
        {
            get { return _diameter; }
            set
            {
                if(value.Equals(_diameter)) return;
                _diameter = value;
                OnPropertyChanged("Diameter");
            }
        }

        /// <summary>
        /// Circumfernce of the gauge object
        /// </summary>
        public double Circumference
        {
            // Circumference has no field of its own and is always derived from Diameter, e.g. a
            // diameter of 100 gives 314.159...; no change is raised under the name
            // "Circumference".
            get { return Math.PI * Diameter; }
            // Setting Circumference stores Diameter and raises only the "Diameter" change. Both
            // properties are public and writable, so both go to the XML, and on load whichever is
            // read last decides Diameter, giving back the value only up to floating-point
            // rounding.
            set { Diameter = value / Math.PI; }
        }

        private NumberingDirection _numberingDirection;

        /// <summary>
        /// Direction that we are going to number the gauge, either clockwise or anti-clockwise
        /// </summary>
        public NumberingDirection NumberingDirection
        {
            get { return _numberingDirection; }
            set
            {
                if(value==_numberingDirection) return;
                _numberingDirection = value;
                OnPropertyChanged("NumberingDirection");
            }
        }

        private bool _showDirectionOfRotation;

        /// <summary>
        /// Whether or not to show the direction of rotation when running the strobe
        /// </summary>
        public bool ShowDirectionOfRotation
        {
            get { return _showDirectionOfRotation; }
            set
            {
                // This setter has no equality check and raises no PropertyChanged, so bound
                // controls are not told of a new value.
                _showDirectionOfRotation = value;
            }
        }

        /// <summary>
        /// Property change events to make sure the user interface updates whatever data we change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Makes the descripton be the label for this control
        /// </summary>
        /// <returns>The description of the config</returns>
        public override string ToString()
        {
            // Returns null while Description is unset.
            return Description;
        }

        /// <summary>
        /// When the property is changed we want to alert all listening to controls.
        /// Any control that is not listening will not be updated.
        /// </summary>
        /// <param name="propertyName">The name of the value that has changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate even if the last listener unsubscribes in between.
            var handler = PropertyChanged;
            if(handler!=null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
