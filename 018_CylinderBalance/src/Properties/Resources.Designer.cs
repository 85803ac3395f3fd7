namespace CylinderBalance.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CylinderBalance.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   The ResourceManager under the name the options code passes it (EnumOption).
        /// </summary>
        internal static global::System.Resources.ResourceManager Manager {
            get {
                return ResourceManager;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both.
        /// </summary>
        internal static string AnalyseSignalBoth {
            get {
                return ResourceManager.GetString("AnalyseSignalBoth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not process the captured data.
        /// </summary>
        internal static string CaptionBarGraphError {
            get {
                return ResourceManager.GetString("CaptionBarGraphError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cylinder Contribution.
        /// </summary>
        internal static string CaptionCylinderContribution {
            get {
                return ResourceManager.GetString("CaptionCylinderContribution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Engine Cycle.
        /// </summary>
        internal static string CaptionEngineCycle {
            get {
                return ResourceManager.GetString("CaptionEngineCycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Engine Speed.
        /// </summary>
        internal static string CaptionEngineSpeed {
            get {
                return ResourceManager.GetString("CaptionEngineSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Engine Speed with Trigger Events.
        /// </summary>
        internal static string CaptionEngineSpeedTriggerEvents {
            get {
                return ResourceManager.GetString("CaptionEngineSpeedTriggerEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input Signal.
        /// </summary>
        internal static string CaptionInputSignal {
            get {
                return ResourceManager.GetString("CaptionInputSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min/Max.
        /// </summary>
        internal static string CaptionMinMax {
            get {
                return ResourceManager.GetString("CaptionMinMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Misfire.
        /// </summary>
        internal static string CaptionMisfire {
            get {
                return ResourceManager.GetString("CaptionMisfire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not detected.
        /// </summary>
        internal static string CaptionNotDetected {
            get {
                return ResourceManager.GetString("CaptionNotDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options....
        /// </summary>
        internal static string CaptionOptions {
            get {
                return ResourceManager.GetString("CaptionOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        internal static string CaptionPartOptions {
            get {
                return ResourceManager.GetString("CaptionPartOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        internal static string CaptionPlay {
            get {
                return ResourceManager.GetString("CaptionPlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Raw Data.
        /// </summary>
        internal static string CaptionRawData {
            get {
                return ResourceManager.GetString("CaptionRawData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result: {0}.
        /// </summary>
        internal static string CaptionResult {
            get {
                return ResourceManager.GetString("CaptionResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ripple FFT.
        /// </summary>
        internal static string CaptionRippleFft {
            get {
                return ResourceManager.GetString("CaptionRippleFft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The engine speed is out of range.
        /// </summary>
        internal static string CaptionRpmOutOfRange {
            get {
                return ResourceManager.GetString("CaptionRpmOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signal.
        /// </summary>
        internal static string CaptionSignal {
            get {
                return ResourceManager.GetString("CaptionSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speed Signal with Trigger Events.
        /// </summary>
        internal static string CaptionSpeedSigWithVTriggerEnv {
            get {
                return ResourceManager.GetString("CaptionSpeedSigWithVTriggerEnv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speed vs Raw Data.
        /// </summary>
        internal static string CaptionSpeedVsRawData {
            get {
                return ResourceManager.GetString("CaptionSpeedVsRawData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speed vs Ripple (Filtered).
        /// </summary>
        internal static string CaptionSpeedVsRipple {
            get {
                return ResourceManager.GetString("CaptionSpeedVsRipple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        internal static string CaptionStart {
            get {
                return ResourceManager.GetString("CaptionStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        internal static string CaptionStop {
            get {
                return ResourceManager.GetString("CaptionStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string CaptionTime {
            get {
                return ResourceManager.GetString("CaptionTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transform Function.
        /// </summary>
        internal static string CaptionTransformFunction {
            get {
                return ResourceManager.GetString("CaptionTransformFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trigger Signal with Speed.
        /// </summary>
        internal static string CaptionTriggerSignalSpaced {
            get {
                return ResourceManager.GetString("CaptionTriggerSignalSpaced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trigger Signal with Trigger Events.
        /// </summary>
        internal static string CaptionTriggerSignalTriggerEvents {
            get {
                return ResourceManager.GetString("CaptionTriggerSignalTriggerEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Variation.
        /// </summary>
        internal static string CaptionVariation {
            get {
                return ResourceManager.GetString("CaptionVariation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        internal static string CaptionView {
            get {
                return ResourceManager.GetString("CaptionView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom Out.
        /// </summary>
        internal static string CaptionZoomOut {
            get {
                return ResourceManager.GetString("CaptionZoomOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Misfires / cycles.
        /// </summary>
        internal static string CounterTestLegend {
            get {
                return ResourceManager.GetString("CounterTestLegend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average {0}, variation {1}, misfire {2}.
        /// </summary>
        internal static string CylinderAvm {
            get {
                return ResourceManager.GetString("CylinderAvm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cylinder Balance could not analyse the data. {0}.
        /// </summary>
        internal static string CylinderBalanceCouldNotAnalyse {
            get {
                return ResourceManager.GetString("CylinderBalanceCouldNotAnalyse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cylinder Balance could not analyse the data or load assembly {0} {1}.
        /// </summary>
        internal static string CylinderBalanceCouldNotAnalyseDataOrLoadAssembly {
            get {
                return ResourceManager.GetString("CylinderBalanceCouldNotAnalyseDataOrLoadAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not load the {0} data.
        /// </summary>
        internal static string CylinderBalanceCouldNotLoad {
            get {
                return ResourceManager.GetString("CylinderBalanceCouldNotLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - {1} Cylinder Engine.
        /// </summary>
        internal static string CylinderBalanceCylinderEngine {
            get {
                return ResourceManager.GetString("CylinderBalanceCylinderEngine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signal amplitude is too low.
        /// </summary>
        internal static string ExceptionMessageAmplitudeLow {
            get {
                return ResourceManager.GetString("ExceptionMessageAmplitudeLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not convert the crank sensor signal to engine speed.
        /// </summary>
        internal static string ExceptionMessageCouldNotConvertCrankSignal {
            get {
                return ResourceManager.GetString("ExceptionMessageCouldNotConvertCrankSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not detect the alternator ripple.
        /// </summary>
        internal static string ExceptionMessageNoDetectRipple {
            get {
                return ResourceManager.GetString("ExceptionMessageNoDetectRipple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not enough data.
        /// </summary>
        internal static string ExceptionMessageNotEnoughData {
            get {
                return ResourceManager.GetString("ExceptionMessageNotEnoughData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data quality is poor.
        /// </summary>
        internal static string ExceptionMessagePoorData {
            get {
                return ResourceManager.GetString("ExceptionMessagePoorData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signal is too noisy.
        /// </summary>
        internal static string ExceptionMessageSignalNoisy {
            get {
                return ResourceManager.GetString("ExceptionMessageSignalNoisy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signal is shorter than required.
        /// </summary>
        internal static string ExceptionMessageSignalShorter {
            get {
                return ResourceManager.GetString("ExceptionMessageSignalShorter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The engine speed variations are too big.
        /// </summary>
        internal static string ExceptionMessageVariationsTooBig {
            get {
                return ResourceManager.GetString("ExceptionMessageVariationsTooBig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The trigger times do not match the signal times.
        /// </summary>
        internal static string ExceptionTimeTriggerMismatchOutOfRange {
            get {
                return ResourceManager.GetString("ExceptionTimeTriggerMismatchOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysing data....
        /// </summary>
        internal static string MessageAnalysingData {
            get {
                return ResourceManager.GetString("MessageAnalysingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capturing data... {0}%.
        /// </summary>
        internal static string MessageCapturingData {
            get {
                return ResourceManager.GetString("MessageCapturingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not analyse the data.
        /// </summary>
        internal static string MessageCouldNotAnalyseData {
            get {
                return ResourceManager.GetString("MessageCouldNotAnalyseData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not update the signal view.
        /// </summary>
        internal static string MessageCouldNotUpdateSignalView {
            get {
                return ResourceManager.GetString("MessageCouldNotUpdateSignalView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading data....
        /// </summary>
        internal static string MessageDownloadingData {
            get {
                return ResourceManager.GetString("MessageDownloadingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fail.
        /// </summary>
        internal static string MessageFail {
            get {
                return ResourceManager.GetString("MessageFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interrupted by user.
        /// </summary>
        internal static string MessageInterruptedByUser {
            get {
                return ResourceManager.GetString("MessageInterruptedByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not detect a signal ({0}).
        /// </summary>
        internal static string MessagePartCouldNotDetectSignal {
            get {
                return ResourceManager.GetString("MessagePartCouldNotDetectSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cylinder {0}.
        /// </summary>
        internal static string MessagePartCylinder {
            get {
                return ResourceManager.GetString("MessagePartCylinder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set the cylinder count to {0}.
        /// </summary>
        internal static string MessagePartCylinderCountTo {
            get {
                return ResourceManager.GetString("MessagePartCylinderCountTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pass.
        /// </summary>
        internal static string MessagePass {
            get {
                return ResourceManager.GetString("MessagePass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Placing the connectors closer to the alternator.
        /// </summary>
        internal static string MessagePlaceConnectorsCloseToAlternator {
            get {
                return ResourceManager.GetString("MessagePlaceConnectorsCloseToAlternator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        internal static string MessagePlay {
            get {
                return ResourceManager.GetString("MessagePlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Press to start.
        /// </summary>
        internal static string MessagePressToStart {
            get {
                return ResourceManager.GetString("MessagePressToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the number of cylinders of the engine.
        /// </summary>
        internal static string MessageSelectCylindersStepDescription {
            get {
                return ResourceManager.GetString("MessageSelectCylindersStepDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show startup screen.
        /// </summary>
        internal static string MessageShowStartupScreen {
            get {
                return ResourceManager.GetString("MessageShowStartupScreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        internal static string MessageStop {
            get {
                return ResourceManager.GetString("MessageStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interrupted by user.
        /// </summary>
        internal static string MessageUserInterrupted {
            get {
                return ResourceManager.GetString("MessageUserInterrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for the converter....
        /// </summary>
        internal static string MessageWaitingForConverter {
            get {
                return ResourceManager.GetString("MessageWaitingForConverter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cylinder Balance.
        /// </summary>
        internal static string PluginTitle {
            get {
                return ResourceManager.GetString("PluginTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not calculate the engine speed.
        /// </summary>
        internal static string RpmError {
            get {
                return ResourceManager.GetString("RpmError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking the compatibility of the vehicle.
        /// </summary>
        internal static string SignalStrengthCheckingCompatibility {
            get {
                return ResourceManager.GetString("SignalStrengthCheckingCompatibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signal check is complete.
        /// </summary>
        internal static string SignalStrengthComplete {
            get {
                return ResourceManager.GetString("SignalStrengthComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signal check gave inconsistent results.
        /// </summary>
        internal static string SignalStrengthInconsistentResults {
            get {
                return ResourceManager.GetString("SignalStrengthInconsistentResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Increasing the electrical load (headlights, fan).
        /// </summary>
        internal static string SignalStrengthIncreasingElectricalLoad {
            get {
                return ResourceManager.GetString("SignalStrengthIncreasingElectricalLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please click Finish to continue.
        /// </summary>
        internal static string SignalStrengthPleaseClickFinishToContinue {
            get {
                return ResourceManager.GetString("SignalStrengthPleaseClickFinishToContinue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to maintain sync with the engine. Try:.
        /// </summary>
        internal static string SignalStrengthUnableToMaintainSync {
            get {
                return ResourceManager.GetString("SignalStrengthUnableToMaintainSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signal Quality.
        /// </summary>
        internal static string Stage2SignalQuality {
            get {
                return ResourceManager.GetString("Stage2SignalQuality", resourceCulture);
            }
        }
    }
}
