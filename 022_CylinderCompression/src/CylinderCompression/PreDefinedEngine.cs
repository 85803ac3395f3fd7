using System.Xml.Serialization;
using Velbebex.Automotive;

namespace CylinderCompression
{
    /// <summary>
    /// A predefined engine whose settings replace the user's when it is selected by number.
    /// </summary>
    public class PreDefinedEngine
    {
        /// <summary>
        /// constructor (parameterless)
        /// </summary>
        public PreDefinedEngine()
        {
            DontPromptForThrottle = false;

            FudgeFactor = 1f;
        }

        #region Constructors
        /// <summary>
        /// create an oem object
        /// </summary>
        internal PreDefinedEngine(int number, string name, int cylCnt, FiringOrder order, double cRatio, double displace, double sensorVol = 0.005) : this()
        {
            Number = number;
            Name = name;
            CylinderCount = cylCnt;
            FireOrder = order;
            CompressionRatio = cRatio;
            Displacement = displace;

            // standard needed if this oem is selected.
            AbsoluteBaseThreshold = 900000;
            LowThreshold = 0.67;
            VeryLowThreshold = 0.4;

            // standard volume for cilinder pressure sensor
            SensorVolume = sensorVol;
        }
        #endregion

        /// <summary>
        /// gets or sets a number uniquely identifying the oem
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// gets or sets a string with the engine's name (cosmetic).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// gets or sets the cylinder count
        /// </summary>
        public int CylinderCount { get; set; }

        /// <summary>
        /// gets or sets the fire order for the engine
        /// </summary>
        [XmlIgnore]
        public FiringOrder FireOrder { get; set; }

        /// <summary>
        /// gets or sets the string representation of the fire order.
        /// </summary>
        public string FiringOrderString
        {
            get
            {
                // Throws when no firing order has been set.
                return this.FireOrder.ToString();
            }

            set
            {
                this.FireOrder = FiringOrder.Parse(value);
            }
        }

        /// <summary>
        /// gets or sets the compression ratio
        /// </summary>
        public double CompressionRatio { get; set; }

        /// <summary>
        /// gets or sets the engine displacement in litres.
        /// </summary>
        public double Displacement { get; set; }

        /// <summary>
        /// gets or sets the step 1 acceptable value.
        /// </summary>
        public double AbsoluteBaseThreshold { get; set; }

        /// <summary>
        /// gets or sets the step 2 acceptable value.
        /// </summary>
        public double LowThreshold { get; set; }

        /// <summary>
        /// gets or sets the step 3 acceptable value.
        /// </summary>
        public double VeryLowThreshold { get; set; }

        /// <summary>
        /// gets or sets the volume for a pressure sensor (if present) in litres
        /// </summary>
        public double SensorVolume { get; set; }

        /// <summary>
        /// gets or sets whether to throttle with a capture is performed
        /// </summary>
        public bool DontPromptForThrottle { get; set; }

        /// <summary>
        /// Gets or sets the external fudge factor. Used for correction of error.
        /// </summary>
        public float FudgeFactor { get; set; }

        /// <summary>
        /// gets the string representation of the object
        /// </summary>
        public override string ToString() => this.Name;
    }
}
