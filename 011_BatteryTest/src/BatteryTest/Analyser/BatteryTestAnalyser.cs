/*
 * Runs a battery test analysis on a background thread. The DoWork handler takes a BatteryTestArgs
 * argument and calls Run on each processing step in a fixed order, passing this analyser so that
 * each step can reach Args and every other processor through the public properties. The processors
 * are created once with the analyser, so their state lasts as long as the analyser does. One
 * ordered list sets which steps run and another sets which are shown, and both add the extended
 * path steps only when Args.ExtendedDrop is set. Step failures are traced and gathered in Errors,
 * and on both the stopping path and the normal end the worker's result is the analyser itself.
 */
using BatteryTest.Analyser.Battery;
using BatteryTest.Analyser.Charging;
using BatteryTest.Analyser.ExtendedDrop;
using BatteryTest.Interfaces;
using MelnoZa.Common;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace BatteryTest.Analyser
{
    /// <summary>
    /// Because Processor stores this instance as the DoWork result, a RunWorkerCompleted handler
    /// gets the analyser back and can read every processor's state through the properties below.
    /// </summary>
    public class BatteryTestAnalyser : BackgroundWorker
    {
        /// <summary>
        /// Processor overwrites this from the worker argument, replacing any value set through the
        /// Args property, and the step and display sequences read ExtendedDrop from it.
        /// </summary>
        private BatteryTestArgs m_args;

        public BatteryTestAnalyser()
        {
            // Processor becomes the body that RunWorkerAsync runs on the worker thread, and the
            // argument passed to RunWorkerAsync becomes Args.
            DoWork += Processor;
            WorkerSupportsCancellation = true;
            // The list is created once and never cleared in this class, so a second run on the
            // same analyser appends to the errors of the first.
            m_errors = new List<Exception>();
        }

        public BatteryTestArgs Args
        {
            get { return m_args; }
            set { m_args = value; }
        }
        public SignalsInitialProcessor Signals
        {
            get { return m_signals; }
        }
        public StateOfChargeProcessor StateOfCharge
        {
            get { return m_stateOfCharge; }
        }
        public CrankingTimesProcessor CrankingTimes
        {
            get { return m_crankingTimes; }
        }
        public InitialVoltageProcessor InitialVoltage
        {
            get { return m_initialVoltage; }
        }
        public LowestVoltageProcessor LowestVoltage
        {
            get { return m_lowestVoltage; }
        }
        public ChargingVoltageProcessor ChargingVoltage
        {
            get { return m_chargingVoltage; }
        }
        public ChargingStatusProcessor ChargingStatus
        {
            get { return m_chargingStatus; }
        }
        public VoltageDropProcessor VoltageDrop
        {
            get { return m_voltageDrop; }
        }
        public ChargingCurrentProcessor ChargingCurrent
        {
            get { return m_chargingCurrent; }
        }
        public MaxCrankCurrentProcessor MaximumCurrent
        {
            get { return m_maximumCurrent; }
        }
        public ChargingRippleProcessor ChargingRipple
        {
            get { return m_chargingRipple; }
        }

        public CrossingPointProcessor CrossingPoints
        {
            get { return m_crossingPoints; }
        }
        public BatteryResistanceProcessor BatteryResistance
        {
            get { return m_batteryResistance; }
        }
        public MotorResistanceProcessor MotorResistance
        {
            get { return m_motorResistance; }
        }
        public BatteryConditionProcessor BatteryCondition
        {
            get { return m_batteryCondition; }
        }
        public CapacityPeteProcessor CapacityPete
        {
            get { return m_capacityPete; }
        }
        public CapacityEricProcessor CapacityEric
        {
            get { return m_capacityEric; }
        }

        public ExtraVoltagesProcessor ExtraVoltages
        {
            get { return m_extraVoltages; }
        }
        public PositivePathMaxVoltageDropProcessor PositivePathDrop 
        { 
            get { return m_positivePathDrop; } 
        } 
        public GroundPathMaxVoltageDropProcessor GroundPathVoltageDrop 
        { 
            get { return m_groundPathVoltageDrop; } 
        }
        public StarterMotorMinVoltageProcessor StarterMotorMinVoltage
        {
            get { return m_starterMotorMinVoltage; }
        }
        public PositivePathResistanceProcessor PositivePathResistance 
        { 
            get { return m_positivePathResistance; } 
        }
        public StarterMotorTrueResistanceProcessor StarterMotorTrueResistance 
        { 
            get { return m_starterMotorTrueResistance; } 
        }
        public GroundPathResistanceProcessor GroundPathResistance 
        { 
            get { return m_groundPathResistance; } 
        } 

        public List<Exception> Errors 
        { 
            get { return m_errors; } 
        }

        /// <summary>
        /// A new list is built on each read, in display order, which is not the run order:
        /// MotorResistance runs before BatteryResistance but is shown last among the battery
        /// results, after BatteryCondition.
        /// </summary>
        public IEnumerable<IProcessingStep> StandardDisplay
        {
            get
            {
                return new List<IProcessingStep>
                {
                    InitialVoltage,
                    StateOfCharge,
                    LowestVoltage,
                    VoltageDrop,
                    MaximumCurrent,
                    BatteryResistance,
                    CapacityPete,
                    CapacityEric,
                    BatteryCondition,
                    MotorResistance,
                    ChargingStatus,
                    ChargingVoltage,
                    ChargingRipple,
                    ChargingCurrent
                };
            }
        }

        /// <summary>
        /// GroundPathResistance is shown before StarterMotorTrueResistance even though
        /// ExtendedPreProcessors runs it after.
        /// </summary>
        public IEnumerable<IProcessingStep> ExtendedDisplay
        {

            get
            {
                return new List<IProcessingStep>
                {
                    PositivePathDrop,
                    GroundPathVoltageDrop,
                    StarterMotorMinVoltage,
                    PositivePathResistance,
                    GroundPathResistance,
                    StarterMotorTrueResistance
                };
            }
        }

        /// <summary>
        /// The sequence is lazy, so Args.ExtendedDrop is read only when enumeration gets past the
        /// last standard step. It yields 14 steps when ExtendedDrop is false and 20 when it is
        /// true.
        /// </summary>
        public IEnumerable<IProcessingStep> DisplayOrder
        {
            get
            {
#pragma warning disable S3267 // Loops should be simplified with "LINQ" expressions
                foreach (IProcessingStep step in StandardDisplay)
                {
                    yield return step;
                }

                if (Args.ExtendedDrop)
                {
                    foreach (IProcessingStep step in ExtendedDisplay)
                    {
                        yield return step;
                    }
                }
#pragma warning restore S3267 // Loops should be simplified with "LINQ" expressions
            }
        }

        /// <summary>
        /// The run order has 17 steps. Signals, CrankingTimes and CrossingPoints run here but
        /// appear in neither display list.
        /// </summary>
        private IEnumerable<IProcessingStep> PreProcessors
        {
            get
            {
                return new List<IProcessingStep>
                {
                    Signals,
                    CrankingTimes,
                    InitialVoltage,
                    StateOfCharge,
                    LowestVoltage,
                    ChargingVoltage,
                    ChargingStatus,
                    VoltageDrop,
                    MaximumCurrent,
                    CrossingPoints,
                    ChargingCurrent,
                    ChargingRipple,
                    MotorResistance,
                    BatteryResistance,
                    CapacityPete,
                    CapacityEric,
                    BatteryCondition
                };
            }
        }


        /// <summary>
        /// ExtraVoltages runs first of these seven steps but is never displayed. The other six
        /// match ExtendedDisplay, in a slightly different order.
        /// </summary>
        private IEnumerable<IProcessingStep> ExtendedPreProcessors
        {
            get
            {
                return new List<IProcessingStep>
                {
                    ExtraVoltages,
                    PositivePathDrop,
                    GroundPathVoltageDrop,
                    StarterMotorMinVoltage,
                    PositivePathResistance,
                    StarterMotorTrueResistance,
                    GroundPathResistance
                };
            }
        }

        /// <summary>
        /// The sequence is lazy, and Processor consumes it one step at a time, so each yielded step
        /// runs before the next one is produced.
        /// </summary>
        private IEnumerable<IProcessingStep> PreProcessingSteps
        {
            get
            {
                foreach (IProcessingStep step in PreProcessors)
                {
                    yield return step;
                }
                // ExtendedDrop is read only after all 17 standard steps have run. This read
                // happens during the foreach in Processor, outside its try block.
                if (Args.ExtendedDrop)
                {
                    foreach (IProcessingStep step in ExtendedPreProcessors)
                    {
                        yield return step;
                    }
                }
            }
        }

        /// <summary>
        /// Each processor is built once when the analyser is constructed, and every run reuses the
        /// same instances.
        /// </summary>
        private readonly SignalsInitialProcessor m_signals = new SignalsInitialProcessor();
        private readonly StateOfChargeProcessor m_stateOfCharge = new StateOfChargeProcessor();
        private readonly CrankingTimesProcessor m_crankingTimes = new CrankingTimesProcessor();
        private readonly InitialVoltageProcessor m_initialVoltage = new InitialVoltageProcessor();
        private readonly LowestVoltageProcessor m_lowestVoltage = new LowestVoltageProcessor();
        private readonly ChargingVoltageProcessor m_chargingVoltage = new ChargingVoltageProcessor();
        private readonly ChargingStatusProcessor m_chargingStatus = new ChargingStatusProcessor();
        private readonly VoltageDropProcessor m_voltageDrop = new VoltageDropProcessor();
        private readonly ChargingCurrentProcessor m_chargingCurrent = new ChargingCurrentProcessor();
        private readonly MaxCrankCurrentProcessor m_maximumCurrent = new MaxCrankCurrentProcessor();
        private readonly ChargingRippleProcessor m_chargingRipple = new ChargingRippleProcessor();
        private readonly CrossingPointProcessor m_crossingPoints = new CrossingPointProcessor();
        private readonly BatteryResistanceProcessor m_batteryResistance = new BatteryResistanceProcessor();
        private readonly MotorResistanceProcessor m_motorResistance = new MotorResistanceProcessor();
        private readonly BatteryConditionProcessor m_batteryCondition = new BatteryConditionProcessor();
        private readonly CapacityPeteProcessor m_capacityPete = new CapacityPeteProcessor();
        private readonly CapacityEricProcessor m_capacityEric = new CapacityEricProcessor();

        private readonly ExtraVoltagesProcessor m_extraVoltages = new ExtraVoltagesProcessor();
        private readonly PositivePathMaxVoltageDropProcessor m_positivePathDrop = new PositivePathMaxVoltageDropProcessor(); 
        private readonly GroundPathMaxVoltageDropProcessor m_groundPathVoltageDrop = new GroundPathMaxVoltageDropProcessor(); 
        private readonly StarterMotorMinVoltageProcessor m_starterMotorMinVoltage = new StarterMotorMinVoltageProcessor();
        private readonly PositivePathResistanceProcessor m_positivePathResistance = new PositivePathResistanceProcessor();
        private readonly StarterMotorTrueResistanceProcessor m_starterMotorTrueResistance = new StarterMotorTrueResistanceProcessor();
        private readonly GroundPathResistanceProcessor m_groundPathResistance = new GroundPathResistanceProcessor(); 

        /// <summary>
        /// The collection object is fixed for the analyser's lifetime; only its contents grow.
        /// </summary>
        private readonly List<Exception> m_errors;

        private void Processor(object sender, DoWorkEventArgs doWorkEventArgs)
        {

            // The as cast yields null for an argument of any other type. The first read of
            // Args.ExtendedDrop then throws outside the try, and BackgroundWorker passes that
            // exception to RunWorkerCompleted as its Error.
            m_args = doWorkEventArgs.Argument as BatteryTestArgs;

            foreach (IProcessingStep step in PreProcessingSteps)
            {
                // The step name is taken before the try so that the catch block can report which
                // step failed.
                string stepName = step.GetType().Name;
#pragma warning disable S2139 // Add logging to this catch clause.
                try
                {
                    // Passing the analyser itself gives the step access to Args and to every
                    // processor property.
                    step.Run(this);
                }
                catch (Exception e)
                {
                    // Both the step name and the full exception are traced at Info level, before
                    // the step is added to Errors.
                    Tracer.WriteLine(TraceLevel.Info, $"Processing step '{stepName}' failed.");
                    Tracer.WriteException(TraceLevel.Info, "Exception", e);
                    m_errors.Add(e);

                    // A UserException that is not a UserStopException counts as recoverable, so
                    // the loop moves on to the next step. Any other exception ends the run. For
                    // example, if LowestVoltage throws an InvalidOperationException,
                    // ChargingVoltage and every later step are skipped and keep their earlier
                    // state.
                    if (!(e is UserException) || e is UserStopException)
                    {
                        // The worker raises completion with this analyser as the result and
                        // cancelled set to false. A caller can tell a stopped run from a finished
                        // one only by checking Errors.
                        doWorkEventArgs.Result = this;
                        return;
                    }
                }
#pragma warning restore S2139 // Add logging to this catch clause.
            }

            // The normal end gives the same result as the stopping path, so Errors may still hold
            // recoverable failures here.
            doWorkEventArgs.Result = this;
        }
    }
}
