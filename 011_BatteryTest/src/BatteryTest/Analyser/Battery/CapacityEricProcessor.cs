/*
 * Estimates cold cranking amps from the internal resistance found by the battery resistance step,
 * and expresses the result as a percentage of the reference rating. The open-circuit voltage is
 * taken from the last entry of the battery type's state-of-charge table. The rating unit's minimum
 * voltage plus 0.05 V is subtracted from it, and the difference is scaled by the system voltage
 * and divided by the resistance. That figure is then temperature-compensated. Error stays true
 * when the resistance step has no result or the compensated value is negative.
 */
using System;
using BatteryTest.Batteries;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;

namespace BatteryTest.Analyser.Battery
{
    // Algorithm for calculating CCA
    public class CapacityEricProcessor : IValueStep, IStepReport, IProcessingStep, IStepWithComment
    {
        #region Constants

        #endregion

        #region Private Fields

        private int _percentage;
        private string _comment;
        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        #region Public Constructors

        public CapacityEricProcessor()
        {
            Error = true;
        }

        #endregion

        #endregion

        #region Properties

        #region Public Properties      

        public int Percentage
        {
            get
            {
                return _percentage;
            }
            private set
            {
                _percentage = value;
            }
        }

        public string Comment
        {
            get { return _comment; }
            private set { _comment = value; }
        }

        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        public string Description
        {
            get { return Resources.MessagePartCapacity; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string StringValue
        {
            get { return ((int)Value).ToString() + " CCA"; }
        }

        public ResultSection Section
        {
            get { return ResultSection.Battery; }
        }

        #endregion

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.BatteryResistance.Error)
            {
                return;
            }

            // Indexes the last row of the table, so the table must hold at least one entry.
            double vocValue = analyzer.Args.BatteryType.StateOfChargeTable[analyzer.Args.BatteryType.StateOfChargeTable.Length - 1].Voltage;
            double vocRatingValue = analyzer.Args.BatteryRatingUnit.MinimumVoltage + 0.05;
            // The system-voltage enum's integer value, halved, scales the voltage difference. For
            // example, a difference of 0.2 with a value of 12 gives 1.2.
            double numerator = (vocValue - vocRatingValue) * (int)analyzer.Args.BatterySystemVoltage / 2;
            double denominator = analyzer.BatteryResistance.Value;
            // Continuing the example, 1.2 divided by a 0.005 Ω resistance gives 240 before
            // compensation.
            double uncompensatedCca = numerator / denominator;
            // The int cast truncates the compensated figure toward zero, so Value holds a whole
            // number, as StringValue also assumes.
            Value = (int)BatteryCompensate.CompensateCca(uncompensatedCca, analyzer.Args.CurrentTemperatureInDegreesCelsius);

            // A negative result returns with Error still true and Percentage and Comment
            // unchanged, though Value already holds the negative figure.
            if (Value < 0)
            {
                return;
            }

            // Truncated and capped at 100. For example, 540 against a reference of 600 gives 90,
            // and 700 against 600 gives 100 rather than 116.
            Percentage = Math.Min((int)((Value / analyzer.Args.ReferenceCCA) * 100), 100);

            // The resource format receives the percentage with its sign, the reference CCA and the
            // rating unit, in that order.
            Comment = string.Format(Resources.StartTestCapacityIsOf, Percentage + "%", analyzer.Args.ReferenceCCA, analyzer.Args.BatteryRatingUnit);

            Error = false;
        }

        #endregion
    }
}
