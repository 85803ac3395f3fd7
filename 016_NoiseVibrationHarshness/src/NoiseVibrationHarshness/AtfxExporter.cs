using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AtfxTools;
using AtfxTools.WriterInput;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.AtfxExport;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Controls.Skinned;
using static Velbebex.Common.VehicleLibrary;
using AtfxEnums = AtfxTools.AtfxEnums;
using Model = Velbebex.Common.VehicleLibrary.Model;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// This class is responsible for handling all details about the
    /// ATFX export process for the main NVH display.  It consolidates data
    /// and interacts with the ATFX interface.
    /// </summary>
    internal class AtfxExporter
    {
        #region Fields

        /// <summary>
        /// A reference to the vibration analyser.
        /// </summary>
        private readonly VibrationAnalyser _vibrationAnalyser;

        /// <summary>
        /// The interface manager, passed on to the NVH data consolidation.
        /// </summary>
        private readonly IInterfaceManager _interfaceManager;

        /// <summary>
        /// A reference to the vibration settings.
        /// </summary>
        private readonly IVibrationSettings _vibrationSettings;

        /// <summary>
        /// true if the atfx export is to run without the progress feedback window;
        /// false if it should be shown to the user.
        /// </summary>
        private readonly bool m_IsBatchMode;

        /// <summary>
        /// Name of the file which the ATFX information should be written to.
        /// </summary>
        private readonly string m_AtfxFilename;

        /// <summary>
        /// The second part of the ATFX file names.
        /// </summary>
        private readonly string m_RunName;

        /// <summary>
        /// Transmission drive type.
        /// </summary>
        private readonly TransmissionDriveType m_TransmissionDriveType;

        /// <summary>
        /// The current powertrain information.
        /// </summary>
        private readonly IPowertrain m_PowertrainInformation;

        #endregion  //Fields

        #region Properties

        /// <summary>
        /// true if the atfx export is to run without the progress feedback window;
        /// false if it should be shown to the user.
        /// </summary>
        public bool SuppressUi
        {
            get { return m_IsBatchMode; }
        }

        /// <summary>
        /// Name of the file which the ATFX information should be written to.
        /// </summary>
        public string BaseFileName
        {
            get { return m_AtfxFilename; }
        }

        /// <summary>
        /// The second part of the ATFX file names.
        /// </summary>
        public string OutputPath
        {
            get { return m_RunName; }
        }

        /// <summary>
        /// Transmission drive type.
        /// </summary>
        public TransmissionDriveType TransmissionType
        {
            get { return m_TransmissionDriveType; }
        }

        /// <summary>
        /// The current powertrain being used for the analysis.
        /// </summary>
        public IPowertrain Powertrain
        {
            get { return m_PowertrainInformation; }
        }

        #endregion  //Properties
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isBatchMode">
        /// True if the atfx export is to run without the progress feedback window;
        /// false if it should be shown to the user.
        /// </param>
        /// <param name="vibrationAnalyser">The vibration analyzer.</param>
        /// <param name="interfaceManager">Organizes inputs provided from other organizations.</param>
        /// <param name="vibrationSettings">Requires to obtain the machine order to use for the rotational speed.</param>
        /// <param name="atfxFilename">The output filename.</param>
        /// <param name="runName">The second part of the ATFX file names.</param>
        public AtfxExporter(
            bool isBatchMode,
            VibrationAnalyser vibrationAnalyser,
            IInterfaceManager interfaceManager,
            IVibrationSettings vibrationSettings,
            string atfxFilename, 
            string runName)
        {
            _vibrationAnalyser = vibrationAnalyser;
            _interfaceManager = interfaceManager;
            _vibrationSettings = vibrationSettings;

            m_IsBatchMode = isBatchMode;
            
            m_AtfxFilename = atfxFilename;
            m_RunName = runName;

            // The powertrain and drive type are read once, at construction. Later changes to the
            // analyser's selection do not affect this exporter.
            m_PowertrainInformation = vibrationAnalyser.SelectedPowertrain;
            m_TransmissionDriveType = vibrationAnalyser.PowerTrainType;
        }

        #endregion  //Constructors

        #region Methods

        /// <summary>
        /// Gets the username of the user for the operating system account logged on, if it can be determined.
        /// </summary>
        /// <returns>The user's display name; otherwise, null.</returns>
        public static string GetCurrentUserName()
        {
            string userDisplayName = null;
            try
            {
                // UserPrincipal.Current queries the account store and can throw when it cannot be
                // reached, for example off a domain, or where the AccountManagement assembly is
                // missing (Mono). Any exception yields null instead of failing the export.
                userDisplayName = GetCurrentPrincipalDisplayName();
            }
            catch (Exception)
            {
                // The display name cannot be determined.
            }
            
            return userDisplayName;
        }

        /// <summary>
        /// In a method of its own, so that a missing AccountManagement assembly fails the call inside
        /// the try above rather than the compilation of <see cref="GetCurrentUserName"/>.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetCurrentPrincipalDisplayName() => UserPrincipal.Current.DisplayName;

        /// <summary>
        /// Writes the ATFX files, either directly or with progress feedback to the user.
        /// </summary>
        public void ExportAtfx()
        {
            ExportContext context = new ExportContext();
            // The context gathers everything the write needs before it starts. This includes the
            // vehicle input, which is built here, on the calling thread, before any feedback
            // window appears.
            context.owner = this;
            // Create the vehicle
            context.vehicle = this.BuildVehicleInput();
            context.signalHistory = this._vibrationAnalyser.SignalHistory;
            context.filenames = new AtfxFilenames(this.BaseFileName, this.OutputPath);
            // The message is loaded even in batch mode, where it is unused.
            string message = AppResources.GetString("Message_Exporting", false, false);
            context.exportCompleted = false;

            if (this.SuppressUi)
            {
                // In batch mode the write runs on the calling thread with no cleanup, trace or
                // message box here. Any exception from the write propagates to the caller, and
                // partly written files stay on disk.
                context.WriteAtfxFiles();
                return;
            }

            // The write runs through the feedback operation with the analyser's parent form as
            // owner. The result tells apart success, an exception and a user cancel, and each is
            // handled below.
            LongRunningOperationResult result = new LongRunningOperationWithFeedbackToUser(
                this._vibrationAnalyser.ParentForm,
                message,
                new Action(context.WriteAtfxFiles),
                this._vibrationAnalyser).Start();

            // Remove partially written files.
            if (!result.CompletedSuccessFully && context.exportCompleted)
            {
                AtfxExporter.cleanTemporaryFilesAfterError(context.filenames);
            }

            if (result.ExceptionOccurred)
            {
                // The exception is traced with full detail, while the user sees only the generic
                // failure message.
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Exception occurred during ATFX export.", result.Exception, true);
                Velbebex.Common.Controls.Skinned.MessageBox.Show(
                    AppResources.GetString("Message_ExportingFailed", false, false),
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }

            // A cancel is traced at Info level only. The user gets no message, because they asked
            // for it.
            if (result.UserCancelled)
            {
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "ATFX thread aborted: User cancelled saving operation.", true);
            }
        }

        /// <summary>
        /// Gets an item on the custom pulleys list, at an index.
        /// </summary>
        /// <param name="index">the index of the custom pulley.</param>
        /// <returns>A pulley; or null if the index is out of range</returns>
        public CustomPulley GetCustomPulley(int index)
        {
            CustomPulley value = null;

            // Only the upper bound is checked. A negative index is not caught here and fails on
            // the list indexer. Callers in this class pass only 0, 1 and 2.
            if (index < this.Powertrain.Engine.PulleyValues.CustomPulleys.Count)
            {
                value = this.Powertrain.Engine.PulleyValues.CustomPulleys[index];
            }
 
            return value;
        }

        /// <summary>
        /// Gets the value of a value on the custom pulleys list, at an index.
        /// </summary>
        /// <param name="index">the index of the pulley in the list.</param>
        /// <returns>If the index is out of range, null; otherwise, the pulley ratio or Y0 in rpm.</returns>
        public double? GetPulleyValue(int index)
        {
            // When the list has fewer entries than the index, the value is null rather than 0. For
            // example, with one custom pulley, indexes 1 and 2 give null, and the export carries
            // them as absent.
            double? value = this.GetCustomPulley(index)?.Value;

           return value;
        }

        /// <summary>
        /// Gets the name of an item on the custom pulleys list, at an index.
        /// </summary>
        /// <param name="index">the index of the pulley in the list.</param>
        /// <returns>If the index is out of range, string.Empty; otherwise, the pulley name.</returns>
        public string GetPulleyName(int index)
        {
            return this.GetCustomPulley(index)?.Name ?? string.Empty;
        }

        /// <summary>
        /// Gets the short name of a pulley on the custom pulleys list, at an index.
        /// </summary>
        /// <param name="index">the index of the pulley in the list.</param>
        /// <returns>If the index is out of range, string.Empty; otherwise, the pulley short name.</returns>
        public string GetPulleyShortName(int index)
        {
            return this.GetCustomPulley(index)?.ShortName ?? string.Empty;
        }

        /// <summary>
        /// Gets the end ratio setting, given an end ratio setting and a default value.
        /// </summary>
        /// <param name="endRatioType">The end ratio type setting.</param>
        /// <param name="defaultValue">The default value to return, if the endRatioType is not a valid ratio.</param>
        /// <returns>The end ratio value.</returns>
        public double GetEndRatio(EndRatioIndexes endRatioType, double defaultValue)
        {
            double endRatioValue;

            // Any EndRatioIndexes value other than these four falls back to the caller's default.
            // Every caller in this class passes 0.
            switch (endRatioType)
            {
                case EndRatioIndexes.FinalDrive1To4:
                    endRatioValue = this.Powertrain.Transmission.FinalDriveRatio1to4;
                    break;
                case EndRatioIndexes.FinalDrive5To6:
                    endRatioValue = this.Powertrain.Transmission.FinalDriveRatio5to6;
                    break;
                case EndRatioIndexes.RearDiffRatio:
                    endRatioValue = this.Powertrain.Transmission.DifferentialRatio;
                    break;
                case EndRatioIndexes.TransferRatio:
                    endRatioValue = this.Powertrain.Transmission.TransferRatio;
                    break;
                default:
                    endRatioValue = defaultValue;
                    break;
            }

            return endRatioValue;
        }

        /// <summary>
        /// This method handles the aggregation of vehicle data.
        /// </summary>
        public AtfxTools.WriterInput.Vehicle BuildVehicleInput()
        {
            // Use the common options interface to get the most useful values for our run.
            ICommonOptions commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();

            // Within these retrieved Options the vehicle make, model, year, and other
            // important information is stored.  
            Make make = commonOptions.GetOptionValueOrDefaultValue<Make>("vehicle.make", null);
            Model model = commonOptions.GetOptionValueOrDefaultValue<Model>("vehicle.model", null);
            string vehicleYear = commonOptions.GetOptionValueOrDefaultValue<string>("vehicle.year", string.Empty);
            string vehicleId = commonOptions.GetOptionValueOrDefaultValue<string>("vehicle.id", string.Empty);
            string makeName = make?.Name ?? string.Empty;
            string modelName = model?.Name ?? string.Empty;
            // When the year option is empty or not a number, TryParse leaves the year at 0, and 0
            // is written as the vehicle year.
            int.TryParse(vehicleYear, out var vehicleYearYyyy);

            AtfxEnums.EngineConfiguration? engineConfiguration = AtfxValueConversion.Convert(this.Powertrain.Engine.Configuration);
            AtfxEnums.TransmissionType transmissionType = AtfxValueConversion.Convert(this.Powertrain.Transmission.GearType);

            // The cylinder count is narrowed to short for the writer input, so values outside the
            // short range would wrap.
            short numberOfCylinders = (short)this.Powertrain.Engine.CylinderCount;

            // The rear differential ratio is sent as the front/rear axle ratio. It is 0 only if
            // the powertrain itself holds 0, because the default is never used for this valid
            // index.
            double frontRearAxleRatio = this.GetEndRatio(EndRatioIndexes.RearDiffRatio, 0);
            
            string tireSizeFront = this.Powertrain.FrontTire.ToString();
            string tireSizeRear = this.Powertrain.RearTire.ToString();
            // Only the front tyre's correction factor is exported. The rear tyre contributes just
            // its size string.
            double tireCorrectionFactor = this.Powertrain.FrontTire.TireCorrection;
            
            double finalDriveRatio1To4 = this.GetEndRatio(EndRatioIndexes.FinalDrive1To4, 0);
            double finalDriveRatio5To6 = this.GetEndRatio(EndRatioIndexes.FinalDrive5To6, 0);
            double transferCaseRatio = this.GetEndRatio(EndRatioIndexes.TransferRatio, 0);

            double crankPulleySheaveD = this.Powertrain.Engine.PulleyValues.Crankshaft;
            double waterPulleySheaveD = this.Powertrain.Engine.PulleyValues.WaterPump;
            double alternatorPulleySheaveD = this.Powertrain.Engine.PulleyValues.Alternator;
            double powerSteeringPulleySheaveD = this.Powertrain.Engine.PulleyValues.PowerSteering;
            double airCompressorPulleySheaveD = this.Powertrain.Engine.PulleyValues.AirCompressor;
            // Exactly three custom pulley slots are exported. Entries beyond the third are not
            // written, and missing ones give a null value and empty names.
            double? zCustomPulleySheave1D = this.GetPulleyValue(0);
            string zCustomPulleySheave1Name = this.GetPulleyName(0);
            string zCustomPulleySheave1ShortName = this.GetPulleyShortName(0);

            double? zCustomPulleySheave2D = this.GetPulleyValue(1);
            string zCustomPulleySheave2Name = this.GetPulleyName(1);
            string zCustomPulleySheave2ShortName = this.GetPulleyShortName(1);

            double? zCustomPulleySheave3D = this.GetPulleyValue(2);
            string zCustomPulleySheave3Name = this.GetPulleyName(2);
            string zCustomPulleySheave3ShortName = this.GetPulleyShortName(2);

            // This setting says whether the pulley values are ratios or Y0 speeds in rpm, as
            // GetPulleyValue's return note describes. It applies to all the pulley values above.
            AtfxEnums.PulleyRatioType selectedPulleyRatioType = AtfxValueConversion.Convert(this.Powertrain.Engine.PulleyValues.PulleyValuesMeasurementType);
            
            System.Collections.Generic.IEnumerable<double> gearRatios = this.Powertrain.Transmission.GearRatios;
            
            AtfxEnums.DriveTrainType? driveTrainType = AtfxValueConversion.Convert(this.Powertrain.Transmission.DriveType);

            AtfxTools.WriterInput.Vehicle vehicle = new AtfxTools.WriterInput.Vehicle(
                makeName, 
                modelName,
                (short)vehicleYearYyyy,
                vehicleId,
                transmissionType,
                driveTrainType,
                engineConfiguration,
                numberOfCylinders,

                frontRearAxleRatio,

                tireSizeFront,
                tireSizeRear,
                tireCorrectionFactor,

                finalDriveRatio1To4,
                finalDriveRatio5To6,
                transferCaseRatio,
                
                crankPulleySheaveD,
                waterPulleySheaveD,
                alternatorPulleySheaveD,
                powerSteeringPulleySheaveD,
                airCompressorPulleySheaveD,
                zCustomPulleySheave1D,
                zCustomPulleySheave1Name,
                zCustomPulleySheave1ShortName,
                zCustomPulleySheave2D,
                zCustomPulleySheave2Name,
                zCustomPulleySheave2ShortName,
                zCustomPulleySheave3D,
                zCustomPulleySheave3Name,
                zCustomPulleySheave3ShortName,
                selectedPulleyRatioType,
                gearRatios);

            return vehicle;
        }

        /// <summary>
        /// Deletes partially-written files.
        /// </summary>
        /// <param name="atfxFilenames">The supplemental and main ATFX files to delete.</param>
        private static void cleanTemporaryFilesAfterError(AtfxFilenames atfxFilenames)
        {
            // The supplemental file is deleted before the main ATFX file. Each deletion is tried
            // on its own, so a failure on the first still lets the second run.
            deleteFileIfItExists(atfxFilenames.SupplementalDataFilename);
            deleteFileIfItExists(atfxFilenames.AftxFilename);
        }

        /// <summary>
        /// Deletes the specified file, if it exists.
        /// </summary>
        /// <param name="filename">the path and filename of the file to delete.</param>
        private static void deleteFileIfItExists(string filename)
        {
            try
            {
                // File.Delete does not throw when the file is missing, so the name "if it exists"
                // holds without a separate check. Other failures, such as a locked file or a
                // denied path, are traced rather than thrown, so cleanup never hides the export's
                // own error.
                File.Delete(filename);
            }
            catch (Exception exception)
            {
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, $"ATFX export not complete.  Deletion of partially written file failed: {filename}", exception, true);
            }
        }

        /// <summary>
        /// Gets the product name of this software.
        /// </summary>
        /// <returns>The product name.</returns>
        private static string getProductName()
        {
            // Get the product attributes for this .EXE (assembly).
            object[] assemblyAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);

            // If there is no product attribute, return an empty string.
            if (assemblyAttributes.Length == 0)
            {
                return string.Empty;
            }

            return ((AssemblyProductAttribute)assemblyAttributes[0]).Product;
        }

        /// <summary>
        /// Gets the product version string of this software.
        /// </summary>
        /// <returns>The product version.</returns>
        private static string getProductVersion()
        {
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0} build {1}", version.ToString(3), version.Revision);
        }

        #endregion  //Methods

        /// <summary>
        /// Holds the data of one export and writes the ATFX files.
        /// </summary>
        private sealed class ExportContext
        {
            public AtfxExporter owner;
            public AtfxTools.WriterInput.Vehicle vehicle;
            public ISignalHistory signalHistory;
            public bool exportCompleted;
            public AtfxFilenames filenames;

            /// <summary>
            /// Consolidates the NVH data and writes the ATFX files to disk.
            /// </summary>
            internal void WriteAtfxFiles()
            {
                // Get the filename that we'll be saving
                string filename = Path.GetFileName(owner.BaseFileName);
                // Get the user's username
                string username = AtfxExporter.GetCurrentUserName();
                // The metadata gets an empty user name rather than null when the display name
                // cannot be determined.
                if (username == null)
                {
                    username = string.Empty;
                }
                // Get the product name
                string productName = AtfxExporter.getProductName();
                // Get the product version
                string productVersion = AtfxExporter.getProductVersion();
                // Get the tach controller
                string tachController = owner._vibrationAnalyser.TachControllerName;

                // The NVH data is built inside the write delegate. With feedback shown, it
                // therefore runs under the long-running operation along with the save, and its
                // exceptions are reported the same way.
                NvhData nvhData = AtfxNvhDataConsolidator.GetNvhData(
                    this.vehicle,
                    this.signalHistory,
                    owner._interfaceManager,
                    owner._vibrationSettings,
                    tachController);

                // The file comment is always empty.
                string comment = string.Empty;
                AtfxFileMetaData metaData = new AtfxFileMetaData(username, productName, productVersion, filename, comment);

                // The flag is raised just before the save starts, so it means "writing may have
                // begun", not "writing finished". ExportAtfx deletes files only when this flag is
                // set, so a failure during data consolidation, before any file is opened, deletes
                // nothing.
                this.exportCompleted = true;
                // Request that the file be written to disk.
                AtfxFileWriter.Save(this.filenames, nvhData, metaData);
            }
        }
    }
}
