namespace CylinderCompression.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManagerInstance {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CylinderCompression.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AnalyseSignalBatteryVoltage {
            get {
                return ResourceManagerInstance.GetString("AnalyseSignal.BatteryVoltage", resourceCulture);
            }
        }
        
        internal static string AnalyseSignalCrankSensor {
            get {
                return ResourceManagerInstance.GetString("AnalyseSignal.CrankSensor", resourceCulture);
            }
        }
        
        internal static string CaptionCaptureTime {
            get {
                return ResourceManagerInstance.GetString("Caption_CaptureTime", resourceCulture);
            }
        }
        
        internal static string CaptionChannelBCompression {
            get {
                return ResourceManagerInstance.GetString("Caption_ChBCompression", resourceCulture);
            }
        }
        
        internal static string CaptionClose {
            get {
                return ResourceManagerInstance.GetString("Caption_Close", resourceCulture);
            }
        }
        
        internal static string CaptionCompensate {
            get {
                return ResourceManagerInstance.GetString("Caption_Compensate", resourceCulture);
            }
        }
        
        internal static string CaptionCompression {
            get {
                return ResourceManagerInstance.GetString("Caption_Compression", resourceCulture);
            }
        }
        
        internal static string CaptionCompressionRatio {
            get {
                return ResourceManagerInstance.GetString("Caption_CompressionRatio", resourceCulture);
            }
        }
        
        internal static string CaptionCylinderCount {
            get {
                return ResourceManagerInstance.GetString("Caption_CylinderCount", resourceCulture);
            }
        }
        
        internal static string CaptionCylinders {
            get {
                return ResourceManagerInstance.GetString("Caption_Cylinders", resourceCulture);
            }
        }
        
        internal static string CaptionCylinderVolume {
            get {
                return ResourceManagerInstance.GetString("Caption_CylinderVolume", resourceCulture);
            }
        }
        
        internal static string CaptionEngineSpeed {
            get {
                return ResourceManagerInstance.GetString("Caption_EngineSpeed", resourceCulture);
            }
        }
        
        internal static string CaptionFilteredVoltage {
            get {
                return ResourceManagerInstance.GetString("Caption_FilteredVoltage", resourceCulture);
            }
        }
        
        internal static string CaptionInputSignal {
            get {
                return ResourceManagerInstance.GetString("Caption_InputSignal", resourceCulture);
            }
        }
        
        internal static string CaptionLPFilteredSignal {
            get {
                return ResourceManagerInstance.GetString("Caption_LPFilteredSignal", resourceCulture);
            }
        }
        
        internal static string CaptionOptions {
            get {
                return ResourceManagerInstance.GetString("Caption_Options", resourceCulture);
            }
        }
        
        internal static string CaptionPressure {
            get {
                return ResourceManagerInstance.GetString("Caption_Pressure", resourceCulture);
            }
        }
        
        internal static string CaptionRawSignal {
            get {
                return ResourceManagerInstance.GetString("Caption_RawSignal", resourceCulture);
            }
        }
        
        internal static string CaptionRawVoltage {
            get {
                return ResourceManagerInstance.GetString("Caption_RawVoltage", resourceCulture);
            }
        }
        
        internal static string CaptionRefresh {
            get {
                return ResourceManagerInstance.GetString("Caption_Refresh", resourceCulture);
            }
        }
        
        internal static string CaptionResult {
            get {
                return ResourceManagerInstance.GetString("Caption_Result", resourceCulture);
            }
        }
        
        internal static string CaptionScale {
            get {
                return ResourceManagerInstance.GetString("Caption_Scale", resourceCulture);
            }
        }
        
        internal static string CaptionSensorVolume {
            get {
                return ResourceManagerInstance.GetString("Caption_SensorVolume", resourceCulture);
            }
        }
        
        internal static string CaptionSignal {
            get {
                return ResourceManagerInstance.GetString("Caption_Signal", resourceCulture);
            }
        }
        
        internal static string CaptionSmartTriggering {
            get {
                return ResourceManagerInstance.GetString("Caption_SmartTriggering", resourceCulture);
            }
        }
        
        internal static string CaptionStart {
            get {
                return ResourceManagerInstance.GetString("Caption_Start", resourceCulture);
            }
        }
        
        internal static string CaptionStop {
            get {
                return ResourceManagerInstance.GetString("Caption_Stop", resourceCulture);
            }
        }
        
        internal static string CaptionTime {
            get {
                return ResourceManagerInstance.GetString("Caption_Time", resourceCulture);
            }
        }
        
        internal static string CaptionView {
            get {
                return ResourceManagerInstance.GetString("Caption_Vew", resourceCulture);
            }
        }
        
        internal static string CaptionZoomOut {
            get {
                return ResourceManagerInstance.GetString("Caption_ZoomOut", resourceCulture);
            }
        }
        
        internal static string CaptionPartOptions {
            get {
                return ResourceManagerInstance.GetString("CaptionPart_Options", resourceCulture);
            }
        }
        
        internal static string CompressionTestAllStats {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_AllStats", resourceCulture);
            }
        }
        
        internal static string CompressionTestAnalysisIncomplete {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_Analysis_may_not_be_complete_because_", resourceCulture);
            }
        }
        
        internal static string CompressionTestButtonStartStopInformation {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_ButtonStartStopClick_Information", resourceCulture);
            }
        }
        
        internal static string CompressionTestUnknownProcessingError {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_Could_not_process_data_due_to_unknown_error", resourceCulture);
            }
        }
        
        internal static string CompressionTestCylinderIsAtIndex {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_CylinderIsAtIndex", resourceCulture);
            }
        }
        
        internal static string CompressionTestCylinders {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_Cylinders", resourceCulture);
            }
        }
        
        internal static string CompressionTestCannotProcessData {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_Error_Cannot_Process_Data", resourceCulture);
            }
        }
        
        internal static string CompressionTestHelpFileRequired {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_HelpFileRequired", resourceCulture);
            }
        }
        
        internal static string CompressionTestNotDetected {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_Not_Detected", resourceCulture);
            }
        }
        
        internal static string CompressionTestRpm {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_RPM", resourceCulture);
            }
        }
        
        internal static string CompressionTestRpmTooHigh {
            get {
                return ResourceManagerInstance.GetString("CompressionTest_RPM_too_high__Ensure_not_running_and_WOT", resourceCulture);
            }
        }
        
        internal static string CompressionTestAnalyserVoltageTooHigh {
            get {
                return ResourceManagerInstance.GetString("CompressionTestAnalyser_VoltageTooHigh", resourceCulture);
            }
        }
        
        internal static string CompressionTestAnalyserVoltageTooLow {
            get {
                return ResourceManagerInstance.GetString("CompressionTestAnalyser_VoltageTooLow", resourceCulture);
            }
        }
        
        internal static string CompressionTestPrintDocumentResult {
            get {
                return ResourceManagerInstance.GetString("CompressionTestPrintDocument_Result", resourceCulture);
            }
        }
        
        internal static string ExceptionMessageNotEnoughData {
            get {
                return ResourceManagerInstance.GetString("ExceptionMessage_NotEnoughData", resourceCulture);
            }
        }
        
        internal static string ExceptionMessagePoorData {
            get {
                return ResourceManagerInstance.GetString("ExceptionMessage_PoorData", resourceCulture);
            }
        }
        
        internal static string ExceptionMessageUnknownSignal {
            get {
                return ResourceManagerInstance.GetString("ExceptionMessage_UnknownSignal", resourceCulture);
            }
        }
        
        internal static string FileNotSupportedByEdition {
            get {
                return ResourceManagerInstance.GetString("FileNotSupportByThisEditionOfApplication", resourceCulture);
            }
        }
        
        internal static string MessageAnalysingData {
            get {
                return ResourceManagerInstance.GetString("Message_AnalysingData", resourceCulture);
            }
        }
        
        internal static string MessageCheckingVoltage {
            get {
                return ResourceManagerInstance.GetString("Message_CheckingVoltage", resourceCulture);
            }
        }
        
        internal static string MessageCouldNotAnalyseData {
            get {
                return ResourceManagerInstance.GetString("Message_CouldNotAnalyseData", resourceCulture);
            }
        }
        
        internal static string MessageCouldNotCalculate {
            get {
                return ResourceManagerInstance.GetString("Message_CouldNotCalculate", resourceCulture);
            }
        }
        
        internal static string MessageCouldNotCalculateAverageVoltage {
            get {
                return ResourceManagerInstance.GetString("Message_CouldNotCalculateAverageVoltage", resourceCulture);
            }
        }
        
        internal static string MessageCouldNotCaptureSignal {
            get {
                return ResourceManagerInstance.GetString("Message_CouldNotCaptureSignal", resourceCulture);
            }
        }
        
        internal static string MessageCrankEngine {
            get {
                return ResourceManagerInstance.GetString("Message_CrankEngine", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo10 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo10", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo12 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo12", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo3 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo3", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo4 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo4", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo5 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo5", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo6 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo6", resourceCulture);
            }
        }
        
        internal static string MessageCylinderCountTo8 {
            get {
                return ResourceManagerInstance.GetString("Message_CyclinderCountTo8", resourceCulture);
            }
        }
        
        internal static string MessageCylinderZeroIsOne {
            get {
                return ResourceManagerInstance.GetString("Message_Cylinder_0_is_1", resourceCulture);
            }
        }
        
        internal static string MessageCylindersZeroAreOne {
            get {
                return ResourceManagerInstance.GetString("Message_Cylinders_0_are_1", resourceCulture);
            }
        }
        
        internal static string MessageDone {
            get {
                return ResourceManagerInstance.GetString("Message_Done", resourceCulture);
            }
        }
        
        internal static string MessageFail {
            get {
                return ResourceManagerInstance.GetString("Message_Fail", resourceCulture);
            }
        }
        
        internal static string MessageHelpFileRequired {
            get {
                return ResourceManagerInstance.GetString("Message_HelpFileRequired", resourceCulture);
            }
        }
        
        internal static string MessageInterruptedByUser {
            get {
                return ResourceManagerInstance.GetString("Message_InterruptedByUser", resourceCulture);
            }
        }
        
        internal static string MessagePass {
            get {
                return ResourceManagerInstance.GetString("Message_Pass", resourceCulture);
            }
        }
        
        internal static string MessagePressToStart {
            get {
                return ResourceManagerInstance.GetString("Message_PressToStart", resourceCulture);
            }
        }
        
        internal static string MessageUserInterrupted {
            get {
                return ResourceManagerInstance.GetString("Message_UserInteruppted", resourceCulture);
            }
        }
        
        internal static string MessageVeryLow {
            get {
                return ResourceManagerInstance.GetString("Message_VeryLow", resourceCulture);
            }
        }
        
        internal static string MessageWaitingForConverter {
            get {
                return ResourceManagerInstance.GetString("Message_WaitingForConverter", resourceCulture);
            }
        }
        
        internal static string MessagePartAllCylindersAbove {
            get {
                return ResourceManagerInstance.GetString("MessagePart_AllCylindersAbove", resourceCulture);
            }
        }
        
        internal static string MessagePartApprox {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Approx", resourceCulture);
            }
        }
        
        internal static string MessagePartBalance {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Balance", resourceCulture);
            }
        }
        
        internal static string MessagePartCapturingDataFor {
            get {
                return ResourceManagerInstance.GetString("MessagePart_CapturingDataFor", resourceCulture);
            }
        }
        
        internal static string MessagePartCheckConnections {
            get {
                return ResourceManagerInstance.GetString("MessagePart_CheckConnections", resourceCulture);
            }
        }
        
        internal static string MessagePartCouldNotLoad {
            get {
                return ResourceManagerInstance.GetString("MessagePart_CouldNotLoad", resourceCulture);
            }
        }
        
        internal static string MessagePartCycles {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Cycles", resourceCulture);
            }
        }
        
        internal static string MessagePartCyclinderCountTo {
            get {
                return ResourceManagerInstance.GetString("MessagePart_CyclinderCountTo", resourceCulture);
            }
        }
        
        internal static string MessagePartCyl {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Cyl", resourceCulture);
            }
        }
        
        internal static string MessagePartCylinder {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Cylinder", resourceCulture);
            }
        }
        
        internal static string MessagePartEngine {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Engine", resourceCulture);
            }
        }
        
        internal static string MessagePartError {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Error", resourceCulture);
            }
        }
        
        internal static string MessagePartFileVersion {
            get {
                return ResourceManagerInstance.GetString("MessagePart_FileVersion", resourceCulture);
            }
        }
        
        internal static string MessagePartFromStream {
            get {
                return ResourceManagerInstance.GetString("MessagePart_FromStream", resourceCulture);
            }
        }
        
        internal static string MessagePartIsNotSupported {
            get {
                return ResourceManagerInstance.GetString("MessagePart_IsNotSupported", resourceCulture);
            }
        }
        
        internal static string MessagePartLow {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Low", resourceCulture);
            }
        }
        
        internal static string MessagePartMakeSureCarIsOff {
            get {
                return ResourceManagerInstance.GetString("MessagePart_MakeSureCarIsOff", resourceCulture);
            }
        }
        
        internal static string MessagePartRpm {
            get {
                return ResourceManagerInstance.GetString("MessagePart_RPM", resourceCulture);
            }
        }
        
        internal static string MessagePartSuggestion24VoltSystem {
            get {
                return ResourceManagerInstance.GetString("MessagePart_Suggestion24VoltSystem", resourceCulture);
            }
        }
        
        internal static string MessagePartVoltageTooHigh {
            get {
                return ResourceManagerInstance.GetString("MessagePart_VoltageTooHigh", resourceCulture);
            }
        }
        
        internal static string MessagePartVoltageTooLow {
            get {
                return ResourceManagerInstance.GetString("MessagePart_VoltageTooLow", resourceCulture);
            }
        }
        
        internal static string MessagePartVSystem {
            get {
                return ResourceManagerInstance.GetString("MessagePart_VSystem", resourceCulture);
            }
        }
        
        internal static string PleaseEnsureThrottleHeldOpen {
            get {
                return ResourceManagerInstance.GetString("Please_ensure_that_the_throttle_is_held_fully_open_for_the_duration_of_this_test", resourceCulture);
            }
        }
        
        internal static string PluginTitle {
            get {
                return ResourceManagerInstance.GetString("Plugin_Title", resourceCulture);
            }
        }
    }
}
