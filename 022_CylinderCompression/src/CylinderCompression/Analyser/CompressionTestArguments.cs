using Velbebex.Automotive;
using BrivaVik.Signals;
using System;

namespace CylinderCompression.Analyser
{
    /// <summary>
    /// Input settings and captured signals for one compression test. A new instance is ready for a
    /// four cylinder engine and only needs ChannelA set before CaptureValid becomes true.
    /// </summary>
    public class CompressionTestArguments
    {
        #region Public Constructors

        public CompressionTestArguments()
        {
            // Order matters here: CylinderCount is assigned through its property, which already
            // builds a FiringOrder, so the explicit FiringOrder line after it replaces that one
            // with an equivalent order.
            CompensateForSensor = true;
            CylinderCount = 4;
            // Default displacement and sensor volume are in the same unit, so 0.005 against 0.500
            // makes the sensor 1% of the cylinder volume.
            CylinderDisplacement = 0.500;
            CompressionRatio = 10;
            SensorVolume = 0.005;
            IsOem = false;
            // Any custom FiringOrder must be set after CylinderCount, because setting the count
            // always discards the current order.
            FiringOrder = new FiringOrder(CylinderCount);
            // A factor of 1.0 leaves readings unscaled.
            FudgeFactor = 1.0f;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The primary signal
        /// </summary>
        public SignalS ChannelA { get => m_ChannelA; set => m_ChannelA = value; }

        /// <summary>
        /// Optional second signal that can be used to determine the presence of a pressure event
        /// </summary>
        public SignalS ChannelB { get => m_ChannelB; set => m_ChannelB = value; }

        /// <summary>
        /// Number of cylinders to run the test for, usually 4, 6 or 8
        /// </summary>
        public int CylinderCount
        {
            // Every set, even to the same value, rebuilds FiringOrder from the new count, so a
            // custom firing order is lost.
            get => m_CylinderCount; set
            {
                m_CylinderCount = value;
                FiringOrder = new FiringOrder(m_CylinderCount);
            }
        }

        /// <summary>
        /// Cubic capacity of the engine
        /// If this value is passed in the results will compute an absolute value for the compression
        /// If not the compression result is based on the largest and smallest values found
        /// </summary>
        public double CylinderDisplacement { get => m_CylinderDisplacement; set => m_CylinderDisplacement = value; }

        /// <summary>
        /// Ration the engine was designed to run at such as 10
        /// </summary>
        public double CompressionRatio { get => m_CompressionRatio; set => m_CompressionRatio = value; }

        /// <summary>
        /// Setup for the engines firing order
        /// </summary>
        public FiringOrder FiringOrder { get => m_FiringOrder; set => m_FiringOrder = value; }

        /// <summary>
        /// When the sensor is available and attached then its signal can be used to computer the peak pressure
        /// if not provided the value is estimated
        /// This is the preferred result if available
        /// </summary>
        public bool UsePressureSensor { get => m_UsePressureSensor; set => m_UsePressureSensor = value; }

        /// <summary>
        /// On a cold running engine a pressure sensor will not be used.
        /// When the engine has been running and the sensor fitted we know which plug carries the sensor and that
        /// its event can be ignored.
        /// </summary>
        public int SensorCylinder { get => m_SensorCylinder; set => m_SensorCylinder = value; }

        /// <summary>
        /// When using a sensor that screws into the sparkplug hole some compensation will be needed as the
        /// volume of the sensor is including in the cylinder volume
        /// </summary>
        public bool CompensateForSensor { get => m_CompensateForSensor; set => m_CompensateForSensor = value; }

        /// <summary>
        /// Adaptor ball volume of the fitted sensor (VW USA/FAKRA and 3rd party sensors can vary in size)
        /// </summary>
        public double SensorVolume { get => m_SensorVolume; set => m_SensorVolume = value; }

        /// <summary>
        /// Only really needed for OEM service test when multiple tests are run on the same data, for the same car.
        /// </summary>
        public bool IsOem { get => m_IsOem; set => m_IsOem = value; }

        /// <summary>
        /// Only used in OEM mode
        /// </summary>
        public int OemSelectionNumber { get => m_OemSelectionNumber; set => m_OemSelectionNumber = value; }

        /// <summary>
        /// Used to match the result for some sensors that will report values under or over their max
        /// </summary>
        public float FudgeFactor { get => m_FudgeFactor; set => m_FudgeFactor = value; }

        /// <summary>
        /// Was a valid signal captured
        /// </summary>
        public bool CaptureValid => ChannelA != null;

        /// <summary>
        /// The time of the start of the signal, if not filled when the test runs it will
        /// use DateTime.Now
        /// If the recording of the signal has knowledge of the starting time then this value can be set
        /// and the report will use it
        /// </summary>
        public DateTime TimeOfCapture { get => m_Time; set => m_Time = value; }

        #endregion Public Properties

        #region Private Fields

        private int m_CylinderCount;
        private SignalS m_ChannelA;
        private SignalS m_ChannelB;
        private double m_CylinderDisplacement;
        private double m_CompressionRatio;
        private FiringOrder m_FiringOrder;
        private bool m_UsePressureSensor;
        private int m_SensorCylinder;
        private bool m_CompensateForSensor;
        private double m_SensorVolume;
        private bool m_IsOem;
        private int m_OemSelectionNumber;
        private float m_FudgeFactor;
        /// <summary>
        /// Left as default(DateTime) unless the caller sets it.
        /// </summary>
        private DateTime m_Time;

        #endregion Private Fields
    };
}
