/*
 * Classifies the battery as Replace, Recharge or Ok and publishes that class as an enum, a pass,
 * warn or fail result, and caption and comment strings. The class is judged from the capacity
 * percentage and state of charge that other steps have already stored on the analyser. Run reads
 * analyzer.CapacityPete and analyzer.StateOfCharge, so their values must be in place before it is
 * called. When the capacity step reports Error, Run returns at once, and this step keeps Error
 * true with its outputs unset.
 */
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;

namespace BatteryTest.Analyser.Battery
{
    public class BatteryConditionProcessor : IEnumStep<BatteryCondition>, IEnumValueHolder, IStepReport,
        IProcessingStep, IResultStep, IStepWithComment
    {
        #region Private Fields

        private string _comment;
        private bool _error;
        private BatteryCondition _value;
        private string _stringValue;
        private TestResult _result;

        #endregion

        #region Constructors

        #region Public Constructors

        public BatteryConditionProcessor()
        {
            // Error starts true and only the completed path of Run clears it, so a step whose
            // inputs were unavailable reports an error rather than default values.
            Error = true;
        }

        #endregion

        #endregion

        #region Properties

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
            get { return Resources.CaptionCondition; }
        }

        public BatteryCondition EnumValue
        {
            get { return _value; }
            private set { _value = value; }
        }

        public ResultSection Section
        {
            get { return ResultSection.Battery; }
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

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.CapacityPete.Error)
            {
                return;
            }

            // Capacity is tested first: under 50% gives Replace, and 50–79% gives Recharge
            // whatever the charge. Only at 80% or more capacity does a state of charge under 80
            // give Recharge. For example, capacity 85 with charge 70 gives Recharge, and capacity
            // 85 with charge 90 gives Ok.
            var state = (analyzer.CapacityPete.Percentage < 50) ? BatteryCondition.Replace :
                (analyzer.CapacityPete.Percentage < 80) ? BatteryCondition.Recharge :
                (analyzer.StateOfCharge.Value < 80) ? BatteryCondition.Recharge : BatteryCondition.Ok;


            // Each branch sets all four outputs together, so EnumValue, Result, StringValue and
            // Comment describe the same state.
            switch (state)
            {
                case BatteryCondition.Replace:
                    EnumValue = state;
                    Result = TestResult.Fail;
                    StringValue = Resources.CaptionBatteryReplace;
                    Comment = Resources.CaptionBatteryReplaceComment;
                    break;
                case BatteryCondition.Recharge:
                    EnumValue = state;
                    Result = TestResult.Warn;
                    StringValue = Resources.CaptionBatteryRecharge;
                    Comment = Resources.CaptionBatteryRechargeComment;
                    break;
                case BatteryCondition.Ok:
                    EnumValue = state;
                    Result = TestResult.Pass;
                    StringValue = Resources.CaptionBatteryOk;
                    Comment = Resources.CaptionBatteryOkComment;
                    break;

            }
            // Reached for every state the expression above can produce, since it yields only the
            // three cases handled.
            Error = false;
        }

        #endregion
    }
}
