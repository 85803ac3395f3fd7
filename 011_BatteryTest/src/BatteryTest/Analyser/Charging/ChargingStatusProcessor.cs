/*
 * Classifies the charging system as too high, not charging, or charging, using the per-cell
 * voltage derived from the charging voltage step. In the charging case it also reports how far the
 * cell voltage sits above 2.1 V as a percentage. The per-cell voltage is checked against an upper
 * limit that depends on temperature through a fourth-order polynomial, and against the 2.1 V
 * nominal as the lower bound. The static helpers form the percentage chain and can be called on
 * their own. When analyzer.ChargingVoltage reports Error, Run returns and Error stays true.
 */
using System;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;

namespace BatteryTest.Analyser.Charging
{
    public class ChargingStatusProcessor : IEnumStep<ChargingStatus>, IEnumValueHolder, IStepReport, IProcessingStep, IResultStep
    {
        #region Constants

        /// <summary>
        /// This cell voltage is both the lower bound for charging in Run and the zero point of the
        /// percentage.
        /// </summary>
        private const double VoltageCellNominal = 2.1;

        #endregion

        #region Private Fields

        private bool _error;
        private ChargingStatus _value;
        private string _stringValue;
        private TestResult _result;

        #endregion

        #region Constructors

        #region Public Constructors

        public ChargingStatusProcessor()
        {
            Error = true;
        }

        #endregion

        #endregion

        #region Properties

        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        public string Description
        {
            get { return Resources.CaptionStatus; }
        }

        public ChargingStatus EnumValue
        {
            get { return _value; }
            private set { _value = value; }
        }

        public ResultSection Section
        {
            get { return ResultSection.Charging; }
        }

        public string StringValue
        {
            get { return _stringValue; }
            private set { _stringValue = value; }
        }

        public TestResult Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        #endregion

        #region Public Methods

        #region Calculations

        /// <summary>
        /// Deviation rounded to 0.1 V, divided by 0.30, times 100, then rounded to a whole number.
        /// For example, 2.3 V gives a deviation of 0.2, a ratio of about 0.667 and a result of 67.
        /// </summary>
        public static double CalculateChargingStatus(double actualCellChargeVoltage)
        {
            return Math.Round(GetActualToNominalCellChargeDeviationRatio(
                GetActualToNominalCellChargeDeviation(actualCellChargeVoltage)) * 100.0, 0);
        }

        public static double GetActualToNominalCellChargeDeviation(double actualCellChargeVoltage)
        {
            // Rounding to 0.1 V makes the percentage move in steps of about 33. Cell voltages
            // below 2.1 V give negative deviations.
            return Math.Round(actualCellChargeVoltage - VoltageCellNominal, 1);
        }

        public static double GetActualToNominalCellChargeDeviationRatio(double actualToNominalCellChargeDeviation)
        {
            // A deviation of 0.30 V maps to a ratio of 1, which is 100%.
            return actualToNominalCellChargeDeviation/0.30;
        }

        #endregion

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.ChargingVoltage.Error)
            {
                return;
            }

            // The charging voltage is rounded to 0.1 V and divided by half the system-voltage
            // enum's integer value. For example, 14.24 V rounds to 14.2, and with a value of 12
            // that gives about 2.367 V per cell.
            double actualCellChargeVoltage = Math.Round(analyzer.ChargingVoltage.Value, 1)/ ((int)analyzer.Args.BatterySystemVoltage / 2.0);
            // The upper per-cell limit falls as temperature rises. It is 2.527 V at 0 °C and about
            // 2.440 V at 25 °C.
            double maxChargeLimit = 1E-07 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 4)
                               - 0.00001 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 3)
                               + 0.0004 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 2)
                               - 0.0088 * analyzer.Args.CurrentTemperatureInDegreesCelsius + 2.527;

            // Too high is tested first, and a voltage exactly at the limit counts as charging.
            // Above the limit warns, and below 2.1 V fails.
            if (actualCellChargeVoltage > maxChargeLimit)
            {
                EnumValue = ChargingStatus.Too_High;
                Result = TestResult.Warn;
                StringValue = Resources.CaptionTooHigh;
            }
            else if (actualCellChargeVoltage < VoltageCellNominal)
            {
                EnumValue = ChargingStatus.Not_Charging;
                Result = TestResult.Fail;
                StringValue = Resources.CaptionNotCharging;
            }
            else
            {
                // StringValue is not set here. It is built below with the charging percentage.
                EnumValue = ChargingStatus.Charging;
                Result = TestResult.Pass;
            }

            if (EnumValue == ChargingStatus.Charging)
            {
                // For example, a per-cell voltage of about 2.367 V rounds to a deviation of 0.3,
                // which gives 100%.
                StringValue = string.Format(Resources.MessagePartChargingAt + "%",
                    CalculateChargingStatus(actualCellChargeVoltage));
            }

            Error = false;
        }

        #endregion
    }
}
