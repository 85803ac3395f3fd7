/*
 * Hosts one test plug-in at a time inside the main window, connects scope hardware through the
 * static DeviceManager, and reads and writes .pddata test files. The constructor sets the UI
 * culture, builds the menus, loads the vehicle libraries, finds plug-ins and shows a menu plug-in
 * as a splash. Unless an ATFX conversion was requested, it also checks the drivers and subscribes
 * to device events. Device events are moved onto the UI thread, and when device enumeration
 * completes, a file named on the command line is loaded once. SetupPlugin and ClearCurrentPlugin
 * swap currentPlugin together with its events, menus and control, and Cleanup runs the shutdown
 * tasks when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Crypto;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Automotive.Vin.Database;
using Velbebex.UsageStats;
using Drivers = Velbebex.Drivers;
using Preferences = MelnoZa.Common.Preferences;
using Resources = MelnoZa.Properties.Resources;
using CommonResources = MelnoZa.Common.Properties.Resources;
using BrivaVik.Signals;
using SysMon;
using SysMon.AppInfo;


namespace MelnoZa
{
	/// <summary>
	/// The MelnoZa.NET main form
	/// </summary>
	public class MainForm : Form, IFileSavable
    {
        /// <summary>
        /// Filter for the open dialog in LoadFileFromDialog. SaveFile uses the separate constant
        /// below, which has the same text, so the two dialogs can be changed independently.
        /// </summary>
        private const string TestDataFileFilter = "Test data (*.pddata)|*.pddata";
        private const string TestDataFileFilterForSaveDialog = "Test data (*.pddata)|*.pddata";
		/// <summary>
		/// Whiskey, Oscar, Lima and Lima1 are passed unchanged as location and value arguments to
		/// the driver wrappers' ApplyFix calls in InitializeDrivers.
		/// </summary>
		private const int Whiskey = 485331304;
		private const short Oscar = unchecked((short)0x11e6);
		private const int Lima = 1682293252;
		private const short Lima1 = 4610;
		/// <summary>
		/// Name of the root element of the XML settings string. SaveFileSettings writes it and
		/// ReadFileSettingsXmlNode selects it.
		/// </summary>
		private const string FileSettingsNode = "FileSettings";
		/// <summary>
		/// Key of the node under the FileSettings element that holds the assembly file version.
		/// ReadFileSettingsXmlNode parses it into currentFileVersion.
		/// </summary>
		private const string FileVersionKey = "FileVersion";
		/// <summary>
		/// Written straight after the "MelnoZaFile" header. When ReadFileSettings reads this value,
		/// it expects an XML settings string to follow instead of a minor version number.
		/// </summary>
		private const int XmlFileSettingsVersion = 1020;

		/// <summary>
		/// Extended window style that CreateParams applies when PreventInitialFormActivation is
		/// set.
		/// </summary>
		private const int WsExNoActivate = unchecked((int)0x08000000);
		/// <summary>
		/// Shared preferences singleton. It supplies the language, the save directory, company
		/// details for reports and the new-test warning flag, and Cleanup saves it on shutdown.
		/// </summary>
		private readonly Preferences _preferences;
		/// <summary>
		/// Built once from HandleMessage. SetupPlugin attaches this one instance to each plug-in's
		/// Message event and ClearCurrentPlugin detaches it, so plug-in messages always land in the
		/// status bar.
		/// </summary>
		private readonly MessageDelegate _feedback;
		private readonly WindowStatePersister _windowStatePersister;

		/// <summary>
		/// The caption strings are read from resources when the form is constructed. Dialogs reuse
		/// them instead of looking them up again.
		/// </summary>
		private readonly string _errorCaption = Resources.Caption_Error;
		private readonly string _openCaption = Resources.Caption_Open;
		private readonly string _saveCaption = Resources.Caption_Save;
		private readonly string _importCaption = Resources.Caption_ImportData;
		private readonly string _exportCaption = Resources.Caption_ExportData;

		private readonly string versionOfDisplayedSoftware;	    // product version shown in the status bar
		private readonly string fileVersion;                    // file version of this assembly, written into saved files
		private readonly System.Version defaultFileVersion = new System.Version("0.0.0.0");

	    /// <summary>
	    /// The hosted plug-in. SetupPlugin assigns it, the first time for the splash plug-in
	    /// created in the constructor. Most menu handlers dereference it directly.
	    /// </summary>
	    private IMelnoZaPlugin currentPlugin;
		/// <summary>
		/// Path of the last .pddata file that LoadFile opened successfully. ExportData uses its
		/// name without the extension as the default export file name.
		/// </summary>
		private string openedFile;
		/// <summary>
		/// Path of the vehicle library file. LoadVehicles sets it and QuerySavingVehicleLibrary
		/// writes the library back to it on shutdown.
		/// </summary>
		private string vehicles;
		/// <summary>
		/// Window title without any file name, as set by UpdateApplicationTitle. SetFormTitle
		/// appends the bracketed file name to this cached value rather than to the current Text.
		/// </summary>
		private string formText;
		/// <summary>
		/// HandleMessage sets this to true. Load and export paths reset it before they start, and
		/// afterwards write "Done" to the status label only if no plug-in message arrived
		/// meanwhile, so that a plug-in's own final message stays visible.
		/// </summary>
		private bool isStatusLabelForMessagesSet;
		/// <summary>
		/// Guard for SetupPluginWithName. While a plug-in is being created and set up, further
		/// requests are ignored.
		/// </summary>
		private bool isSettingUpPlugin;

        /// <summary>
        /// Created on first use by SetPreferences and reused afterwards, so its
        /// NewPreferencesApplied handler is attached only once.
        /// </summary>
        private PreferencesForm preferencesForm;
		/// <summary>
		/// Version read from the header of the last loaded file. It is passed to the plug-in's
		/// LoadFromBinaryReader and shown in the saved-version status label.
		/// </summary>
		private System.Version currentFileVersion;
		/// <summary>
		/// Kept only when the command line names a file. TryLoadFilesFromCommandLine consumes it
		/// once, and ConversionRequested reads it.
		/// </summary>
		private CommandLineParser _startupParameters;
		/// <summary>
		/// The probe warning dialog that is currently shown, if any. HandleIntelligentProbes
		/// disposes it and clears this field.
		/// </summary>
		private IntelligentProbeErrorMessage _intelligentProbeErrorMessage;

	    private static bool s_preventInitialFormActivation;
		/// <summary>
		/// True when none of the three driver families passed InitializeDrivers. In that case
		/// OnShown loads a command-line file itself, because device enumeration never completes.
		/// </summary>
		private bool noDriverFamilySupported;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog;
		private System.Windows.Forms.SaveFileDialog SaveFileDialog;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelInfoLabel;
		private System.Windows.Forms.ToolStripProgressBar ToolStripProgressBarProgressBar;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem menuFile;
		private System.Windows.Forms.ToolStripMenuItem menuFileLoad;
		private System.Windows.Forms.ToolStripMenuItem menuFileSave;
		private System.Windows.Forms.ToolStripSeparator menuFileLoadSaveSeperator;
		private System.Windows.Forms.ToolStripMenuItem menuFileEntry;
		private System.Windows.Forms.ToolStripMenuItem menuFileExport;
		private System.Windows.Forms.ToolStripSeparator menuFileSeperator3;
		private System.Windows.Forms.ToolStripMenuItem menuFilePrint;
		private System.Windows.Forms.ToolStripMenuItem menuFilePrintPreview;
		private System.Windows.Forms.ToolStripSeparator menuFileSeperator1;
		private System.Windows.Forms.ToolStripMenuItem menuFilePreferences;
		private System.Windows.Forms.ToolStripMenuItem menuFileExit;
		private System.Windows.Forms.ToolStripMenuItem menuEdit;
		private System.Windows.Forms.ToolStripMenuItem menuView;
		private System.Windows.Forms.ToolStripMenuItem menuViewDetails;
		private System.Windows.Forms.ToolStripMenuItem menuPlugins;
		private System.Windows.Forms.ToolStripMenuItem menuHelp;
		private System.Windows.Forms.ToolStripMenuItem menuHelpContents;
		private System.Windows.Forms.ToolStripSeparator menuHelpSeperator;
		private System.Windows.Forms.ToolStripMenuItem menuHelpAbout;
		private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
		private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
		private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
		private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
		private System.Windows.Forms.ToolStripContentPanel ContentPanel;
		private System.Windows.Forms.TableLayoutPanel _buttonPluginLayoutPanel;
		private System.Windows.Forms.Panel _pluginPanel;
		private System.Windows.Forms.ToolStripMenuItem menuEditCopy;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelSavedVersion;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelAplicationVersion;
		private System.Windows.Forms.SaveFileDialog ExportFile;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelScanToolLabel;
		private System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelVehicleLabel;

		/// <summary>
		/// The startup order matters here. The culture is set before InitializeComponent, plug-ins
		/// are found before the buttons and menu are built, and common options are loaded before
		/// the splash plug-in is set up. Drivers and device events are skipped entirely for a
		/// conversion run.
		/// </summary>
		public MainForm(CommandLineParser commandLineParser)
		{
			// Without a file name the parser is not kept. ConversionRequested is then false and
			// TryLoadFilesFromCommandLine does nothing.
			if (!string.IsNullOrEmpty(commandLineParser.FilenameForLoading))
			{
				_startupParameters = commandLineParser;
			}

			CustomLogger.CreateAppLogs();
			currentFileVersion = new System.Version(defaultFileVersion.ToString());
			_preferences = Preferences.Instance;
			// Set before InitializeComponent so the menu texts that it reads from Resources use
			// the preferred language.
			Thread.CurrentThread.CurrentUICulture = LanguagePreference;
			MelnoZaHelp.Filename = HelpFiles.GetHelpFilePath();
			InitializeComponent();
			// The designer rows are cleared so that CreatePluginButtons can add exactly one row
			// per discovered plug-in, starting from row zero.
			_buttonPluginLayoutPanel.RowCount = 0;
			_buttonPluginLayoutPanel.RowStyles.Clear();
			Icon = Velbebex.Common.AppResources.GetIcon("MainFormIcon");
			_windowStatePersister = new WindowStatePersister(this, _preferences);
			_feedback = HandleMessage;
			LoadVehicles();
			LoadAndApplyVinStrings();
			// This must run before CreatePluginButtons and UpdatePluginMenu, because both read
			// PluginLoader.PluginDescriptors.
			PluginLoader.FindPlugins(Application.StartupPath);
			Tracer.WriteLine(TraceLevel.Info, "Setting up plug-in and plug-in menu.", true);
			CreatePluginButtons();
			_preferences.LoadCommonOptions();
			Tracer.WriteLine(TraceLevel.Info, "Setting up MenuPlugin as splash", true);
			// Hosts the menu plug-in so that currentPlugin is populated before any file load or
			// device event needs it.
			CreateAndSetupSplashPlugIn();
			Tracer.WriteLine(TraceLevel.Info, "Setting up plug-in menu", true);
			UpdatePluginMenu();
			Tracer.WriteLine(TraceLevel.Info, "Showing MainForm", true);

			// A conversion run attaches no device handlers, so DeviceEnumerationComplete never
			// fires. OnShown loads the file in that case.
			if (!ConversionRequested)
			{
				InitializeDrivers(out bool ps3KSupported, out bool ps4KSupported, out bool ps4KASupported);
				// For example, if only the PS3000 DLL passes its checks, this is false and
				// enumeration is expected to run normally.
				noDriverFamilySupported = !(ps3KSupported || ps4KSupported || ps4KASupported);
				// A lambda, so the usage statistics read whichever device is current at the time
				// of each call rather than the device at startup.
				MelnozaUsageStats.CurrentConverter = () => Converter;
				MelnozaUsageStats.UsageStatsAddress = UsageStatsAddress;
				DeviceManager.AllowGarraRio3000 = ps3KSupported;
				DeviceManager.AllowGarraRio4000 = ps4KSupported;
				DeviceManager.AllowGarraRio4000A = ps4KASupported;
				// The allow flags are set first, so that listening starts with the final set of
				// permitted families.
				DeviceManager.ListenForNewDevices = true;
				SetupDeviceEvents();
			}

			// Only the part before any '+' is shown. For example, a product version of
			// "6.2.1+build" is displayed as "6.2.1".
			versionOfDisplayedSoftware = Application.ProductVersion.Split('+')[0];
			// Written into every saved file by SaveFileSettings. The displayed product version is
			// not used for this.
			fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			ToolStripStatusLabelAplicationVersion.Text = CommonResources.SoftwareVersion + versionOfDisplayedSoftware;

			Tracer.WriteLine(TraceLevel.Info, "commandLineParser.PluginName = \"" + commandLineParser.PluginName + "\"", true);
			Tracer.WriteLine(TraceLevel.Info, "commandLineParser.FilenameForLoading = \"" + commandLineParser.FilenameForLoading + "\"", true);
			Tracer.WriteLine(TraceLevel.Info, "commandLineParser.NotesFile = \"" + commandLineParser.NotesFile + "\"", true);
			HandleDebugCommandLineOptions(commandLineParser);

			// A name that is not among the loaded plug-ins is traced by FindByName and ignored.
			if (!string.IsNullOrEmpty(commandLineParser.PluginName) && PluginLoader.FindByName(commandLineParser.PluginName))
			{
				SetupPluginWithName(commandLineParser.PluginName);
			}

			if (!string.IsNullOrEmpty(commandLineParser.NotesFile))
			{
				// The notes file is applied after the plug-in is set up, directly into the shared
				// "test.notes" option.
				SetNotes(commandLineParser.NotesFile);
			}

			if (ConversionRequested)
			{
				// A conversion run keeps the window hidden. The file is still loaded in OnShown.
				this.KeepHidden();
			}
		}

        #region public properties

        /// <summary>
        /// Gets or sets whether to prevent making the main form the active form when it it is made visible.  This is a class wide setting that
        /// will apply to any instances of the <see cref="MainForm"/> class.
        /// </summary>
        public static bool PreventInitialFormActivation
		{
            // A static field, so the setting applies to every MainForm created after it is set.
            // CreateParams reads it when the window handle is created.
            get { return s_preventInitialFormActivation; }
            set { s_preventInitialFormActivation = value; }
        }

		/// <summary>
		/// Write-only. It replaces the whole window title with the given text.
		/// </summary>
		public string FeedbackText { set { this.Text = value; } }

		/// <summary>
		/// Always true, so OnDragEnter and OnDragDrop receive file drops without any designer
		/// setting.
		/// </summary>
		public override bool AllowDrop { get { return true; } }

		public CultureInfo LanguagePreference
		{
			// Uses the "user.language" preference only if it is non-empty and LanguageAndCulture
			// supports it. Otherwise, including when preferences are not yet available, it returns
			// the default culture.
			get
			{
				if (_preferences != null)
				{
					string culture = _preferences.GetValue("user.language", null);
					if (!string.IsNullOrEmpty(culture))
					{
						if (LanguageAndCulture.LanguageSupported(culture))
						{
							return new CultureInfo(culture);
						}
					}
				}

				return LanguageAndCulture.DefaultCulture;
			}
			set
			{
				// The preference is saved immediately, so the choice persists even if the
				// application does not shut down normally.
				if (_preferences != null)
				{
					_preferences.SetValue("user.language", value.Name);
					_preferences.Save();
				}
			}
		}

        #endregion public properties

        /// <summary>
        /// The device currently opened by DeviceManager, or null when no scope is connected.
        /// </summary>
        private static Velbebex.Devices.IConverter Converter => DeviceManager.Device;

        private string SaveDirectory
		{
			get
			{
				// An empty stored value falls back to a Waveforms folder under the user's Personal
				// folder. The setter stores whatever directory the last load, drop or save used.
				string directory = _preferences["user.savedirectory"];
				if (directory == string.Empty)
				{
					directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
						"Waveforms");
				}

				return directory;
			}
			set
			{
				_preferences["user.savedirectory"] = value;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				// When PreventInitialFormActivation is set, the window is created with the
				// no-activate extended style, so showing it does not make it the active window.
				CreateParams createParams = base.CreateParams;
				if (PreventInitialFormActivation)
				{
					createParams.ExStyle = WsExNoActivate;
				}
				return createParams;
			}
		}

		/// <summary>
		/// True only when a file was named on the command line and the parser also asked for ATFX
		/// conversion.
		/// </summary>
		private bool ConversionRequested => _startupParameters != null && _startupParameters.AtfxConversionRequested;

		private string UsageStatsAddress
		{
			get
			{
			    // Returns the "usid" preference when it holds any non-blank text. Otherwise it
			    // returns a fixed placeholder string.
			    if (_preferences != null)
				{
				    string uid = _preferences.GetValue("usid", null);
				    if (!string.IsNullOrWhiteSpace(uid))
				    {
				        return uid;
				    }
				}

				return "UA-XXXXXXXX-X";
			}
		}

		/// <summary>
		/// Returns true only when three things hold: the options mark the vehicle id as
		/// OBD-sourced, an execution id is stored, and that id equals CreateHash(vehicleId, true).
		/// UpdateDetailsOptions stores the execution id, so an id whose hash no longer matches the
		/// stored one reports false. A null id returns false straight away.
		/// </summary>
		public static bool GetVehicleIdCameFromObd(ICommonOptions commonOptions, string vehicleId)
		{
			if (vehicleId == null) return false;

			bool previouslySetVehicleIdIsFromObd = PreviouslySetVehicleIdCameFromObd(commonOptions, false);
			bool success = GetCurrentExecutionId(commonOptions, out string storedExecutionId);
			bool hasNoDisplayedVehicleIdDifferencesFromStored;

			// A missing "program.executionid" option forces the result to false even when the OBD
			// flag is set.
			previouslySetVehicleIdIsFromObd &= success;

			if (previouslySetVehicleIdIsFromObd)
			{
				string hashOfVehicleId = VehicleIdHashCreator.CreateHash(vehicleId, true).ToString();
				hasNoDisplayedVehicleIdDifferencesFromStored = storedExecutionId == hashOfVehicleId;
			}
			else
			{
				hasNoDisplayedVehicleIdDifferencesFromStored = false;
			}

			return hasNoDisplayedVehicleIdDifferencesFromStored;
		}

		/// <summary>
		/// Handed to vibration analyser plug-ins through their LastDirectory event, so that they
		/// start in the same folder as the main form's dialogs.
		/// </summary>
		public string GetLastDirectory()
		{
			return SaveDirectory;
		}

		/// <summary>
		/// FileMode.Create creates or truncates the target file. Exceptions from the stream
		/// overload propagate to the caller; SaveFile catches them and deletes the file.
		/// </summary>
		public void SavePdDataFile(string filename)
		{
			Tracer.WriteLine(TraceLevel.Info, $"SavePdDataFile(\"{filename}\")", true);
			HandleMessage(this, new MessageEventArgs(Resources.Message_Saving));

			SavePdDataFileResult result;
			using (var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				result = this.SavePdDataFile(stream);
			}

			// A cancelled save leaves a partial file, which is deleted here. A failed delete is
			// only traced, and the status bar still shows the cancelled message.
			if (result == SavePdDataFileResult.OperationCancelled)
			{
				string message = $"Could not delete .pddata file after saving was cancelled: {filename}";
				DeleteFileIfSaveCompromised(filename, message);

				HandleMessage(this, new MessageEventArgs(Resources.Caption_Saving_Cancelled));
				return;
			}

			HandleMessage(this, new MessageEventArgs(Resources.Caption_Done));
		}

		/// <summary>
		/// Writes the .pddata layout in this order: the "MelnoZaFile" string, the int marker, the
		/// XML settings string, the common options, the plug-in's own data and finally any appended
		/// blobs. LoadPDDataFile and ReadFileSettings read the same order back.
		/// </summary>
		public SavePdDataFileResult SavePdDataFile(Stream stream)
		{
			SavePdDataFileResult result;

			// The encoding writes no byte-order mark and throws on invalid characters. leaveOpen
			// is true, so the stream stays usable for the appended blobs and for the caller's own
			// using block.
			using (var bw = new BinaryWriter(stream, new UTF8Encoding(false, true), true))
			{
				bw.Write("MelnoZaFile");
				bw.Write(XmlFileSettingsVersion);
				SaveFileSettings(bw);
				SaveCommonOptions(bw);

				var blobs = new Dictionary<string, byte[]>();
				// The plug-in writes its data and may add named byte arrays to blobs, which are
				// stored after the main data.
				result = currentPlugin.SaveToBinaryWriter(bw, blobs);
				// Blobs are appended only for a completed save. A cancelled save returns without
				// them and is then deleted by the filename overload.
				if (result == SavePdDataFileResult.OperationCompleted)
				{
					AddStatsFilesToBlobsEntry(bw, stream, blobs);
				}
			}

			return result;
		}

		protected override void OnClosed(EventArgs args)
		{
			// Cleanup runs before the base handler, so device events are unhooked and the shutdown
			// tasks run while the form still exists.
			Cleanup();
			base.OnClosed(args);
		}

		protected override void OnDragEnter(DragEventArgs args)
		{
			Tracer.WriteLine(TraceLevel.Info, "OnDragEnter()", true);
			base.OnDragEnter(args);
			// Drops are refused by default. Only a single file is ever accepted.
			args.Effect = DragDropEffects.None;
			if (!args.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				return;
			}
			if (args.Data.GetData(DataFormats.FileDrop) is string[] dropElements && dropElements.Length == 1)
			{
				var fileInfo = new FileInfo(dropElements[0]);
				string extention = fileInfo.Extension.ToLower();
				// A .pddata file is always accepted. Other extensions need a plug-in that supports
				// import or signals, and the extension must be listed in
				// Constants.ImportExtensions after lower-casing.
				if (extention == ".pddata")
				{
					args.Effect = DragDropEffects.All;
					return;
				}
				if (currentPlugin != null)
				{
					if (currentPlugin.ImportSupported || currentPlugin.SignalSupported)
					{
						if (IsExtentionSupported(extention))
						{
							args.Effect = DragDropEffects.All;
						}
					}
				}
			}
		}

		protected override void OnDragDrop(DragEventArgs args)
		{
			Tracer.WriteLine(TraceLevel.Info, "OnDragDrop()", true);
			// The cursor is saved so that the finally block can restore it on every exit path,
			// including the early returns.
			Cursor cursor = Cursor;
			try
			{
				base.OnDragDrop(args);
				// With no plug-in hosted there is nothing to load into, so the application is told
				// to exit after the warning.
				if (currentPlugin == null)
				{
					Tracer.WriteLine(TraceLevel.Info, "No active plug-in. (C)", true);
					MessageBox.Show(Resources.MainForm_NoPluginLoad_ExitProgram, Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Application.Exit();
				    return;
				}

			    // DoEvents lets the "Loading" text and the wait cursor paint before the
			    // synchronous load blocks the UI thread.
			    ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Loading;
				Cursor = Cursors.WaitCursor;
				Application.DoEvents();
				// Reset so that the finally block shows "Done" only if no plug-in message arrived
				// during the load.
				isStatusLabelForMessagesSet = false;
				if (!(args.Data.GetData(DataFormats.FileDrop) is string[] dropElements && dropElements.Length == 1))
				{
					return;
				}
				var fileInfo = new FileInfo(dropElements[0]);
				// The save directory follows the dropped file's folder even when the extension is
				// later rejected.
				SaveDirectory = fileInfo.DirectoryName;
				string extention = fileInfo.Extension.ToLower();
			    if (extention == ".pddata")
			    {
			        try
			        {
			            // LoadPDDataFile takes a parser rather than a path, so the dropped path is
			            // wrapped as a one-argument command line.
			            var commandLineParser = new CommandLineParser(new[] { fileInfo.FullName });

			            LoadPDDataFile(commandLineParser);
			            SetFormTitle(fileInfo.FullName);
			        }
			        catch (Exception exception)
			        {
			            // The file name is parsed again only to build the error message. Load
			            // failures are traced and shown, not rethrown.
			            var filenameOnly = new CommandLineParser(new[] { fileInfo.FullName });

			            string message = string.Format(Resources.MainForm_UnableToLoadFile, filenameOnly.FilenameForLoading,
			                exception.Message);
			            Tracer.WriteException(TraceLevel.Error, message, exception, true);
			            MessageBox.Show(message,
			                Application.ProductName + CommonResources.MainForm_LoadFile__File_Load_Error,
			                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			        }
			    }
			    else if (IsExtentionSupported(extention) &&
			             fileInfo.Name.ToLowerInvariant().EndsWith(".batterydata.gz")
			             && extention == ".gz")
			    {
			        // This branch is reached only for names ending in .batterydata.gz whose ".gz"
			        // extension is in Constants.ImportExtensions. Any other .gz file falls through
			        // to the unknown-extension message.
			        SetFormTitle(fileInfo.FullName);
			        ImportHawkFile(fileInfo.FullName);
			    }
			    else
			    {
			        MessageBox.Show(Resources.Message_UnknowFileExtension, Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			    }
			}
			finally
			{
				// Runs on every exit path, including the early returns above, so the cursor is
				// always restored.
				Cursor = cursor;
				if (!isStatusLabelForMessagesSet)
				{
					ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Done;
				}
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			bool isInputKey;
			// Space is reported as an input key, so it reaches the form's key events instead of
			// being consumed by dialog-key processing.
			if (keyData == Keys.Space)
			{
				isInputKey = true;
			}
			else
			{
				isInputKey = base.IsInputKey(keyData);
			}
			return isInputKey;
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (currentPlugin != null)
			{
				// The |= evaluates HandleKeyUp even when the event was already handled. The base
				// handler is skipped whenever either flag is true.
				if (e.Handled |= currentPlugin.HandleKeyUp(e))
					return;
			}
			base.OnKeyUp(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Trace.WriteLine("MainForm: Dispose()");
				// Detaches the plug-in's events and menus before the components are disposed.
				ClearCurrentPlugin();
			    components?.Dispose();
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Loads the VIN library from the user's local data folder if the file exists. If it does
        /// not exist, nothing is loaded and no error is raised.
        /// </summary>
        private static void LoadAndApplyVinStrings()
		{
			var vehicles = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "MelnoZa.Vehicles.Vin");
			if (File.Exists(vehicles))
			{
				var fileStream = new FileStream(vehicles, FileMode.Open);
				VinLibrary.LoadLibrary(fileStream);
                fileStream.Close();
			}
        }

		/// <summary>
		/// Parses comma delimited string into an array of values.
		/// This is used in the registry entries for allow and deny devices to determine probe models.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string[] GetOptionStrings(string value)
		{
			return value.ToUpper().Replace('_', '/').Replace("/000", string.Empty).Replace("/0", "/").Replace("/0", "/")
					.Replace("PS", string.Empty).Replace("GarraRio", string.Empty).Split(',').Where(b => !string.IsNullOrEmpty(b)).Select(b => b.Trim()).ToArray();
		}

		/// <summary>
		/// Copies the whole text of the given file into the shared "test.notes" option. A missing
		/// file is only traced and the notes stay unchanged.
		/// </summary>
		private static void SetNotes(string fileName)
		{
			Tracer.WriteLine(TraceLevel.Info, "MainForm.SetNotes(\"{0}\")", fileName, true);

			var toCheck = new FileInfo(fileName);

			if (!toCheck.Exists)
			{
				Tracer.WriteLine(TraceLevel.Info, $"Warning:{"MainForm.SetNotes(): File does not exist."}",
					true);

				return;
			}

			using (TextReader textReader = File.OpenText(fileName))
			{
				var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();

				commonOptions.Option("test.notes").Value = textReader.ReadToEnd();
			}

			Tracer.WriteLine(TraceLevel.Info, "MainForm.SetNotes(): Notes set.", true);
		}

		/// <summary>
		/// Decides which driver families may be used. The "AllowDevices" resource restricts the
		/// families by the first digit of each entry, and an empty resource allows all three. For
		/// each allowed family, ApplyFix is called, then the DLL must pass
		/// DigitalSignature.IsModuleValid. A missing DLL makes that family unsupported.
		/// </summary>
		private static void InitializeDrivers(out bool ps3KSupported, out bool ps4KSupported, out bool ps4KASupported)
		{
			bool ps3KAllowed;
			bool ps4KAllowed;
			bool ps4KAAllowed;

			short platform = (short) Environment.OSVersion.Platform;

			string availableDevices = Velbebex.Common.AppResources.GetString("AllowDevices");
			if (!string.IsNullOrEmpty(availableDevices))
			{
				string[] devices = GetOptionStrings(availableDevices);
				ps3KAllowed = devices.Any(device => device.StartsWith("3"));
				// The 4000 and 4000A families share the "4" prefix, so one entry such as "4425A"
				// allows both of them.
				ps4KAllowed = ps4KAAllowed = devices.Any(device => device.StartsWith("4"));
			}
			else
			{
				ps3KAllowed = true;
				ps4KAllowed = true;
				ps4KAAllowed = true;
			}

			ps3KSupported = ps3KAllowed;
			ps4KSupported = ps4KAllowed;
			ps4KASupported = ps4KAAllowed;

			if (platform != (short) PlatformID.Win32NT)
			{
				ps4KSupported = false;
			}

			if (ps3KAllowed)
			{
				Tracer.WriteLine(TraceLevel.Info, "MainForm.InitializeDrivers(): Looking for PS3000 driver...",
					true);
				try
				{
					if (platform == (short) PlatformID.Win32NT)
					{
						// ApplyFix argument values are passed through as they stand.
						PS3000.ApplyFix(Whiskey, Oscar);
					}

					if (platform == (short) PlatformID.Win32NT)
					{
						PS3000.ApplyFix(412316780, 17432);
					}

					// Support depends on the signature check, not on the ApplyFix calls
					// succeeding.
					ps3KSupported = DigitalSignature.IsModuleValid("ps3000.dll", string.Empty);
					if (!ps3KSupported)
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS3000 driver invalid signature.", true);
					}
					else
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS3000 driver initialized.", true);
					}
				}
				catch (EntryPointNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps3000.dll threw EntryPointNotFoundException.", exception,
						true);
					// A missing entry point still leaves the family usable if the DLL's signature
					// is valid.
					ps3KSupported = DigitalSignature.IsModuleValid("ps3000.dll", string.Empty);
				}
				catch (DllNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps3000.dll threw DllNotFoundException.", exception, true);
					// A DLL that cannot be found disables the family outright.
					ps3KSupported = false;
				}

				if (ps3KSupported)
				{
					Tracer.WriteLine(TraceLevel.Info,
						$"MainForm.InitializeDrivers(): ps3000.dll version is {Drivers.PS3000.Version}", true);
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, "Warning:MainForm.InitializeDrivers(): PS3000 driver is not allowed.",
					true);
			}

			if (ps4KAllowed)
			{
				Tracer.WriteLine(TraceLevel.Info, "MainForm.InitializeDrivers(): Looking for PS4000 driver...",
					true);
				try
				{
					if (platform == (short) PlatformID.Win32NT)
					{
						PS4000.ApplyFix(Whiskey, Oscar);
					}

					PS4000.ApplyFix(412316780, 17432);

					// Further ApplyFix pairs can come from the "ApplyFixes" feature. Each pair's
					// Location is cast to int and its Value to short.
					var fixes = FeaturesLookup.GetInstance().GetFeature("ApplyFixes");
					if (!string.IsNullOrEmpty(fixes))
					{
						var configuration = new ApplyFixCollection(fixes);

						foreach (ApplyFix fix in configuration.Fixes)
						{
							PS4000.ApplyFix((int) fix.Location, (short) fix.Value);
						}
					}

					ps4KSupported = DigitalSignature.IsModuleValid("ps4000.dll", string.Empty);
					if (!ps4KSupported)
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS4000 driver invalid signature.", true);
					}
					else
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS4000 driver initialized.", true);
					}
				}
				catch (EntryPointNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps4000.dll threw EntryPointNotFoundException.", exception,
						true);
					ps4KSupported = DigitalSignature.IsModuleValid("ps4000.dll", string.Empty);
				}
				catch (DllNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps4000.dll threw DllNotFoundException.", exception, true);
					ps4KSupported = false;
				}

				if (ps4KSupported)
				{
					Tracer.WriteLine(TraceLevel.Info,
						$"MainForm.InitializeDrivers(): ps4000.dll version is {Drivers.PS4000.Version}", true);
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, "Warning:MainForm.InitializeDrivers(): PS4000 driver is not allowed.",
					true);
			}

			if (ps4KAAllowed)
			{
				Tracer.WriteLine(TraceLevel.Info, "MainForm.InitializeDrivers(): Looking for PS4000A driver...",
					true);
				try
				{
					if (platform == (short) PlatformID.Win32NT)
					{
						PS4000A.ApplyFix(Whiskey, Oscar);
					}

					PS4000A.ApplyFix(Lima, Lima1);

					// As for the other families, the final decision rests on the DLL's signature.
					ps4KASupported = DigitalSignature.IsModuleValid("ps4000a.dll", string.Empty);
					if (!ps4KASupported)
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS4000A driver invalid signature.", true);
					}
					else
					{
						Tracer.WriteLine(TraceLevel.Info,
							"MainForm.InitializeDrivers(): PS4000A driver initialized.", true);
					}
				}
				catch (EntryPointNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps4000A.dll threw EntryPointNotFoundException.", exception,
						true);
					ps4KASupported = DigitalSignature.IsModuleValid("ps4000a.dll", string.Empty);
				}
				catch (DllNotFoundException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Warning:MainForm.InitializeDrivers(): ps4000A.dll threw DllNotFoundException.", exception, true);
					ps4KASupported = false;
				}

				if (ps4KASupported)
				{
					Tracer.WriteLine(TraceLevel.Info,
						$"MainForm.InitializeDrivers(): ps4000A.dll version is {Drivers.PS4000A.Version}", true);
					return;
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info,
					$"Warning:{"MainForm.InitializeDrivers(): PS4000A driver is not allowed."}", true);
			}
		}

	    /// <summary>
        /// Appends the supplied blobs to the end of the stream as appended file data.
        /// </summary>
        private static void AddStatsFilesToBlobsEntry(BinaryWriter bw, Stream stream, Dictionary<string, byte[]> blobs)
		{
			bw.Flush();
			var writer = new AppendedFileDataWriter(stream);

			foreach (var blob in blobs)
			{
				using (var statsStream = new MemoryStream(blob.Value))
				{
					writer.AppendFile(blob.Key, statsStream);
				}
			}

			writer.FinishWriting(FinishWritingOptions.DoNotOverwriteExistingData);
        }

        /// <summary>
        /// Writes the option count as an int, then a key string and a value string for each option.
        /// A null value is written as an empty string and anything else as its ToString, so
        /// LoadCommonOptions always finds a pair for each key.
        /// </summary>
        private static void SaveCommonOptions(BinaryWriter writer)
		{
			var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();

			writer.Write(commonOptions.Count);
			foreach (string key in commonOptions.Keys)
			{
				writer.Write(key);
				var option = commonOptions.Option(key);
				var optionValue = option.Value;
				if (optionValue != null)
				{
					writer.Write(option.Value.ToString());
				}
				else
				{
					writer.Write(string.Empty);
				}

			}
		}

		/// <summary>
		/// Reads back what SaveCommonOptions wrote. Both strings are read for every entry, even for
		/// keys that are ignored or unknown, so the stream position stays aligned for the plug-in
		/// data that follows.
		/// </summary>
		private static void LoadCommonOptions(BinaryReader reader, ICommonOptions commonOptions)
		{
			// These four keys are read but never applied, so the local values for sound,
			// measurement system and units survive a file load.
			var ignoredOptions = new List<string> {"program.usesound", "program.measurementsystem", "unit.temperature", "unit.pressure"};
			int count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				string val = reader.ReadString();

				if (!ignoredOptions.Contains(key))
				{
					if (commonOptions.Contains(key))
					{
						Option option = commonOptions.Option(key);

						// Values whose current option supports a legacy format are converted
						// first, so older stored strings can still be assigned.
						if (option != null && option.Value is TorleLia.BrivaVik.Core.Units.ISupportsLegacyFormat legacyFormat)
						{
							val = legacyFormat.FormatIfRequired(val);
						}

						try
						{
							// A value that cannot be assigned is traced, and loading carries on
							// with the next option.
							commonOptions.Option(key).Value = val;
						}
						catch (Exception exception)
						{
							Tracer.WriteException(TraceLevel.Error, "Error loading common option " + key + ": " + val, exception, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a file name without a directory. It is the first
		/// "&lt;default&gt;_NNN&lt;ext&gt;" that does not exist in the folder, trying NNN from 001
		/// to 999. For example, if "Run_001.pddata" exists, "Run" with "pddata" gives
		/// "Run_002.pddata". A missing folder, or all 999 names taken, gives
		/// "&lt;default&gt;&lt;ext&gt;". The extension must be non-empty.
		/// </summary>
		private static string GetTemporaryExportFileName(string path, string defaultFilename, string extension)
		{
			if (extension[0] != '.')
			{
				extension = "." + extension;
			}
			if (Directory.Exists(path))
			{
				for (int i = 1; i < 1000; i++)
				{
					string tempfilename = $"{defaultFilename}_{i:000}{extension}";
					if (Directory.GetFiles(path, tempfilename).Length == 0)
					{
					    return tempfilename;
					}
				}
			}
			return defaultFilename + extension;
		}

		/// <summary>
		/// Best effort: a failed delete is traced with the caller's message and never thrown.
		/// </summary>
		private static void DeleteFileIfSaveCompromised(string filename, string message)
		{
			try
			{
				File.Delete(filename);
			}
			catch (Exception exception)
			{
				Tracer.WriteException(TraceLevel.Error, message, exception, true);
			}
		}

		/// <summary>
		/// Returns true whenever the option exists, even if its value is not a string. In that case
		/// the out value is null.
		/// </summary>
		private static bool GetCurrentExecutionId(ICommonOptions commonOptions, out string currentExecutionId)
		{
			if (commonOptions.Contains("program.executionid"))
			{
				currentExecutionId = commonOptions.Option("program.executionid").Value as string;
				return true;
			}

			currentExecutionId = string.Empty;
			return false;
		}

		/// <summary>
		/// Returns the stored bool when the option exists and holds one. Otherwise it returns the
		/// default the caller passed in.
		/// </summary>
		private static bool PreviouslySetVehicleIdCameFromObd(ICommonOptions commonOptions, bool defaultResult)
		{
			var previouslySetVehicleIdIsFromObd = defaultResult;

			if (commonOptions.Contains("vehicle.vehicleIdCameFromObd"))
			{
				object value = commonOptions.Option("vehicle.vehicleIdCameFromObd").Value;
				if (value is bool b)
				{
					bool convertedValue = b;
					previouslySetVehicleIdIsFromObd = convertedValue;
				}
			}

			return previouslySetVehicleIdIsFromObd;
		}

		/// <summary>
		/// Clears the flag when no execution id is stored, or when the stored id differs from the
		/// hash of the displayed id. The hash uses the flag's incoming value as its second
		/// argument.
		/// </summary>
		private static void CheckThatDisplayedObdSourcedVehicleIdHasNotBeenEdited(ICommonOptions commonOptions, string displayedVehicleId,
			ref bool defaultResult)
		{
			if (GetCurrentExecutionId(commonOptions, out string storedExecutionId))
			{
				string hashOfVehicleId = VehicleIdHashCreator.CreateHash(displayedVehicleId, defaultResult).ToString();

				if (storedExecutionId != hashOfVehicleId)
				{
					defaultResult = false;
				}
			}
			else
			{
				defaultResult = false;
			}
		}

		/// <summary>
		/// Copies the dialog values into each option that exists. The execution id is recomputed
		/// from the id and the OBD flag, and GetVehicleIdCameFromObd and
		/// CheckThatDisplayedObdSourcedVehicleIdHasNotBeenEdited later compare against that hash.
		/// </summary>
		private static void UpdateDetailsOptions(ICommonOptions commonOptions, DetailsForm detailsForm)
		{
			if (commonOptions.Contains("vehicle.make"))
			{
				commonOptions.Option("vehicle.make").Value = detailsForm.VehicleMake;
			}

			if (commonOptions.Contains("vehicle.model"))
			{
				commonOptions.Option("vehicle.model").Value = detailsForm.VehicleModel;
			}

			if (commonOptions.Contains("vehicle.year"))
			{
				commonOptions.Option("vehicle.year").Value = detailsForm.VehicleYear;
			}

			if (commonOptions.Contains("vehicle.id"))
			{
				commonOptions.Option("vehicle.id").Value = detailsForm.VehicleId;
			}
            
			if (commonOptions.Contains("vehicle.vehicleIdCameFromObd"))
            {
				commonOptions.Option("vehicle.vehicleIdCameFromObd").Value = detailsForm.VehicleIdCameFromObd;
			}

			if (commonOptions.Contains("program.executionid"))
			{
				int updateHash = VehicleIdHashCreator.CreateHash(detailsForm.VehicleId, detailsForm.VehicleIdCameFromObd);
				commonOptions.Option("program.executionid").Value = updateHash.ToString();
			}

			if (commonOptions.Contains("test.notes"))
			{
				commonOptions.Option("test.notes").Value = detailsForm.Notes;
			}
		}

		/// <summary>
		/// An exact, case-sensitive match against Constants.ImportExtensions, so callers lower-case
		/// the extension first.
		/// </summary>
		private static bool IsExtentionSupported(string extention)
		{
			foreach (var supportedExtention in Constants.ImportExtensions)
			{
				if (extention == supportedExtention)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Fills up a <see cref="MelnoZaPrintDocument"/> with the details for the report, from the IoC commonOptions.
		/// </summary>
		/// <param name="doc">The report.</param>
		private void FillUpDetailsForPrintPreview(MelnoZaPrintDocument doc)
		{
			// If the details have not been confirmed, the user may open the details dialog.
			// Declining still prints with whatever values are stored.
			var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();

			if (!commonOptions.Valid)
			{
				if (MessageBox.Show(Resources.Message_DetailsNotEntered, Application.ProductName,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					MenuView_Details_Click(this, null);
				}
			}

			// Company fields come from the user preferences, not from the test options.
			doc.Company = _preferences["user.company"];
			doc.CompanyAddress = _preferences["user.address"];
			doc.CompanyTelephone = _preferences["user.telephone"];
			doc.CompanyLogotype = _preferences["user.logotype"];

			// The model is shown as "Make Model" only when the option holds a library model.
			// Otherwise the document's model is left as it was.
			if (commonOptions.Option("vehicle.model").Value is VehicleLibrary.Model vehicleModel)
			{
				doc.VehicleModel = vehicleModel.Make.Name + " " + vehicleModel.Name;
			}

			doc.VehicleYear = commonOptions.Option("vehicle.year").Value.ToString();

			var vehicleIdOption = commonOptions.Option("vehicle.id");

			doc.VehicleId = vehicleIdOption.Value.ToString();
			// Computed from the stored hash, so an id edited after it was read over OBD is printed
			// as not OBD-sourced.
			doc.VehicleIdCameFromObd = GetVehicleIdCameFromObd(commonOptions, doc.VehicleId);

			doc.TestNotes = commonOptions.Option("test.notes").Value as string;
		}

		/// <summary>
		/// This method is used to create the plug-in that is a minimal instance of an <see cref="IMelnoZaPlugin"/>.  This is shown as
		/// the plug-in when the application starts and there is no plug-in selected.
		/// </summary>
		private void CreateAndSetupSplashPlugIn()
		{
			// The menu plug-in goes through the same SetupPlugin path as any other plug-in, so it
			// replaces whatever is hosted.
			var plugInDescriptor = new MenuPluginDescriptor();
			IMelnoZaPlugin plugin = plugInDescriptor.CreatePlugIn();

			SetupPlugin(plugin);
		}

		/// <summary>
		/// Creates <see cref="Button"/> instances to surface the available plug-ins onto the form
		/// </summary>
		private void CreatePluginButtons()
		{
			// With no descriptors, no buttons are added and the layout keeps no rows.
			if (PluginLoader.PluginDescriptors.Length == 0)
			{
				Tracer.WriteLine(TraceLevel.Info, "Error: No plug-ins available", true);
				return;
			}

			Tracer.WriteLine(TraceLevel.Info,
				$"Setting up buttons for {PluginLoader.PluginDescriptors.Length} plug-ins", true);
			// The plug-in panel spans every button row, so it fills the area beside the button
			// column.
			_buttonPluginLayoutPanel.SetRowSpan(_pluginPanel, PluginLoader.PluginDescriptors.Length);
			for (int i = 0; i < PluginLoader.PluginDescriptors.Length; i++)
			{
				var pluginButton = new Button
				{
					Margin = new Padding(5, 5, 5, 5),
					Tag = PluginLoader.PluginDescriptors[i].Name,
					Text = PluginLoader.PluginDescriptors[i].Title
				};
				pluginButton.Click += PluginSelect;
				pluginButton.Dock = DockStyle.Fill;
				_buttonPluginLayoutPanel.Controls.Add(pluginButton, 0, i);
				_buttonPluginLayoutPanel.RowCount++;
				// The percentage uses integer division. With three plug-ins, 100 / 3 gives 33, so
				// each row gets 33 percent.
				_buttonPluginLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent,
					(float) (100 / PluginLoader.PluginDescriptors.Length)));
			}
		}

		/// <summary>
		/// Loads vehicle library if present.
		/// </summary>
		private void LoadVehicles()
		{
			// The path is kept even when the file is missing, so QuerySavingVehicleLibrary can
			// create it on shutdown.
			vehicles = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "MelnoZa.Vehicles");
			if (File.Exists(vehicles))
			{
				try
				{
					VehicleLibrary.Load(vehicles, true);
				}
				catch (Exception e)
				{
					Tracer.WriteException(TraceLevel.Warning, "Error loading auto library.", e, true);
					try
					{
						// A library that fails to load is deleted, so the next start does not hit
						// the same error. A failed delete is only traced.
						File.Delete(vehicles);
					}
					catch (Exception)
					{
						Tracer.WriteLine(TraceLevel.Info, "Failed deleting file", true);
					}
				}
			}
		}

		private void HandleDebugCommandLineOptions(CommandLineParser commandLineParser)
		{
			// Debug option: after three seconds a pool-thread task throws, to exercise the
			// handling of unobserved thread exceptions.
			if (commandLineParser.ThrowThreadException)
			{
				Task.Factory.StartNew(() =>
				{
					Thread.Sleep(3000);
					throw new Exception("Test Thread Exception");
				}, TaskCreationOptions.AttachedToParent);
			}

			if (commandLineParser.ThrowUiException)
			{
				Task.Factory.StartNew(ThrowUiExceptionAfterDelay, TaskCreationOptions.AttachedToParent);
			}
		}

		private void DeviceManager_ProgressChanged(object sender, EventArgs args)
		{
			// Called from a device thread once the handle exists, the handler re-posts itself to
			// the UI thread. Without a handle it cannot marshal, so the update is dropped.
			if (IsHandleCreated && InvokeRequired)
			{
				BeginInvoke(new EventHandler(DeviceManager_ProgressChanged), sender, args);
				return;
			}

			if (InvokeRequired)
			{
				return;
			}

			ToolStripStatusLabelInfoLabel.Text = Resources.MessagePart_SearchingFor + " GarraRio...";
			ToolStripProgressBarProgressBar.Visible = true;

			int progress = DeviceManager.Progress;

			// Values outside the bar's range are skipped, because assigning them to
			// ProgressBar.Value would throw.
			if (progress <= ToolStripProgressBarProgressBar.Maximum &&
			    ToolStripProgressBarProgressBar.Minimum <= progress)
			{
				ToolStripProgressBarProgressBar.Value = progress;
			}
		}

		/// <summary>
		/// Update the UI when a new device is selected to be used.
		/// </summary>
		private void DeviceManager_DeviceChanged(object sender, EventArgs args)
		{
			if (IsHandleCreated && InvokeRequired)
			{
				BeginInvoke(new EventHandler(DeviceManager_DeviceChanged), sender, args);
				return;
			}

			if (InvokeRequired)
			{
				return;
			}

			// A null device means the scope was disconnected. Otherwise the open event is logged
			// with its model, serial number and driver version.
			var device = Converter;

			if (device == null)
			{
				ToolStripStatusLabelInfoLabel.Text = Resources.Message_ConverterDisconnected;
				CustomLogger.Log(new DeviceClosedLogEntry());
			}
			else
			{
				CustomLogger.Log(new DeviceOpenedLogEntry(device.Information.FullModelNumber,
					device.Information.Serial, device.DriverVersion.ToString()));
			}


			ToolStripProgressBarProgressBar.Visible = false;
			MelnozaUsageStats.TrackDeviceChanged(device);
		}

		private void DeviceEnumerationComplete(object sender, EventArgs args)
		{
			// Uses the same marshalling pattern as the progress handler: re-post to the UI thread
			// when a handle exists, and drop the update otherwise.
			if (IsHandleCreated && InvokeRequired)
			{
				BeginInvoke(new EventHandler(DeviceEnumerationComplete), sender, args);
				return;
			}

			if (InvokeRequired)
			{
				return;
			}

			var device = Converter;
			if (device != null)
			{
				// Only an accepted device is passed to a plug-in that supports converters. A
				// rejected device is closed straight away.
				if (GetScopeSupportedByThisVersionOfSoftware(device))
				{
					Tracer.WriteLine(TraceLevel.Info, $"MainForm.OnEnumerationComplete(): Device ({device}) was accepted by GetScopeSupportedByThisVersionOfSoftware()",
						true);

					if (currentPlugin.ConverterSupported)
					{
						currentPlugin.Converter = device;
					}

					ToolStripStatusLabelInfoLabel.Text = device.Information.DisplayName + " " +
					                                     Resources.MessagePart_Opened;
					Tracer.WriteLine(TraceLevel.Info, $"Scope \"{device.Information.DisplayName}\" opened.", true);
				}
				else
				{
					Tracer.WriteLine(TraceLevel.Info, 
						$"Warning:MainForm.OnEnumerationComplete(): Device ({device}) was rejected by GetScopeSupportedByThisVersionOfSoftware()",
						true);
					DeviceManager.CloseDevice();
					ToolStripStatusLabelInfoLabel.Text = device.Information.DisplayName + " " +
					                                     Resources.MessagePart_NotSupported;
				}
			}
			else
			{
				ToolStripStatusLabelInfoLabel.Text =
					string.Format(Resources.MessagePart_CouldNotFind, "GarraRio");
			}

			ToolStripProgressBarProgressBar.Visible = false;
			// The command-line file is loaded only now, so the plug-in it selects can already
			// receive the device.
			TryLoadFilesFromCommandLine();
			UpdateIntelligentProbeWarning();
		}

		/// <summary>
		/// Attempt to load the files supplied via the command line when the application was started.
		/// </summary>
		private void TryLoadFilesFromCommandLine()
		{
			// The field is cleared before loading, so a later enumeration or the OnShown path
			// never loads the same file again.
			if (_startupParameters != null)
			{
				var startupParameters = _startupParameters;
				_startupParameters = null;
				LoadFile(startupParameters);
			}
		}

		/// <summary>
		/// Update the plugin menu with current items after the plugins have loaded
		/// </summary>
		private void UpdatePluginMenu()
		{
			menuPlugins.Visible = true;
			// Rebuilt from scratch each time. Each item's Tag holds the descriptor name for
			// PluginSelect.
			menuPlugins.DropDownItems.Clear();
			foreach (var pluginDescriptor in PluginLoader.PluginDescriptors)
			{
				var item = new ToolStripMenuItem(pluginDescriptor.Title, null, PluginSelect)
				{
					Tag = pluginDescriptor.Name
				};
				menuPlugins.DropDownItems.Add(item);
			}
		}

		/// <summary>
		/// Creates the plug-in with the given name and hosts it in the main form, unless a plug-in is already being set up.
		/// </summary>
		private void SetupPluginWithName(string pluginName)
		{
			if (!isSettingUpPlugin)
			{
				// PostSetupFinalize runs only after SetupPlugin has hosted the control and wired
				// the events.
				isSettingUpPlugin = true;
				IMelnoZaPlugin plugin = PluginLoader.CreatePlugin(pluginName);
				SetupPlugin(plugin);
				plugin.PostSetupFinalize();
				isSettingUpPlugin = false;
			}
		}

		/// <summary>
		/// Detaches the current plug-in from the main form: unhooks its events, releases the converter and removes its menus.
		/// </summary>
		private void ClearCurrentPlugin()
		{
			// Clears the two vehicle status labels that vibration plug-ins update. currentPlugin
			// itself is not cleared; SetupPlugin assigns the replacement.
			Trace.WriteLine("ClearCurrentPlugin()");
			ToolStripStatusLabelScanToolLabel.Text = string.Empty;
			ToolStripStatusLabelVehicleLabel.Text = string.Empty;

			IMelnoZaPlugin oldPlugin = currentPlugin;
			if (oldPlugin == null)
			{
				return;
			}

			// Unhooks exactly the handlers that SetupPlugin attached to vibration analyser
			// plug-ins.
			if (oldPlugin is IVibrationAnalyserPlugin vibrationplugin)
			{
				vibrationplugin.SaveFile -= SaveFile;
				vibrationplugin.OnLoadFile -= LoadFileFromDialog;
				vibrationplugin.OnPrintPreviewData -= PrintPreview;
				vibrationplugin.OnShowDetails -= ViewDetails;
				vibrationplugin.LastDirectory -= GetLastDirectory;
				vibrationplugin.VehicleCommunicationInterfaceStatusChanged -=
					UpdateCommunicationStatusOnScreen;
			}

			// The plug-in is aborted before its converter is taken away. The converter is then
			// stopped and its channels reset, so the next plug-in starts from a known state.
			oldPlugin.Abort();
			try
			{
				if (oldPlugin.ConverterSupported)
				{
					oldPlugin.Converter = null;
					if (Converter != null)
					{
						try
						{
							Converter.Stop();
							Converter.ResetAllChannels();
						}
						catch (ConverterDisconnectedException exception)
						{
							Tracer.WriteException(TraceLevel.Error,
								"Error:oldPlugin.Abort() threw an Exception", exception, true);
						}
					}
				}
			}
			catch (ConverterException exception)
			{
				Tracer.WriteException(TraceLevel.Error,
					"Error:oldPlugin.Abort() threw an Exception", exception, true);
			}

			oldPlugin.Message -= _feedback;
			// Removes the plug-in's control from the plug-in area. The next plug-in's control is
			// added by SetupPlugin.
			_pluginPanel.Controls.Clear();
			try
			{
				if (oldPlugin.Menu != null)
				{
					// The plug-in menu is removed by reference, matching the instance SetupPlugin
					// inserted.
					menuStrip.Items.Remove(oldPlugin.Menu);
				}

				if (oldPlugin.HelpItems != null && oldPlugin.HelpItems.Length != 0)
				{
					var itemsToRemove = new List<ToolStripItem>();
					bool previousWasSeparator = false;
					// Help items are matched by Text, not by reference. A separator is also queued
					// when the last unmatched item before it was a separator. With one help item,
					// this catches the separator SetupPlugin inserted after it.
					foreach (ToolStripItem helpItem in oldPlugin.HelpItems)
					{
						foreach (ToolStripItem menuItem in menuHelp.DropDownItems)
						{
							if (menuItem.Text == helpItem.Text)
							{
								itemsToRemove.Add(menuItem);
							}
							else if (previousWasSeparator && menuItem is ToolStripSeparator)
							{
								itemsToRemove.Add(menuItem);
							}
							else
							{
								previousWasSeparator = menuItem is ToolStripSeparator;
							}
						}
					}

					// Removal happens after the scan, because the drop-down collection cannot
					// change while it is being enumerated.
					foreach (ToolStripItem item in itemsToRemove)
					{
						menuHelp.DropDownItems.Remove(item);
					}
				}
			}
			catch (NotSupportedException exception)
			{
				Tracer.WriteException(TraceLevel.Error,
					"Exception found while removing old plugin menu structure", exception, true);
			}
		}

		/// <summary>
		/// Host a plugin in the main form. If any plugin has been loaded, clear out its data from the main form, clear any plugins from the label,
		/// Add the button for the new plugin to the grid of plugins etc.
		/// Initialise the new plugin (for the 3000 series devices, this is where channel voltages etc are set up.
		/// </summary>
		/// <param name="plugin">The plugin to configure in the main form</param>
		private void SetupPlugin(IMelnoZaPlugin plugin)
		{
			// The old plug-in is cleared before anything else, so its control, events and menus
			// are gone before the new one is examined. Usage statistics skip the menu plug-in. The
			// title is updated in the finally block on every exit path.
			Tracer.WriteLine(TraceLevel.Info, "SetupPlugin(" + plugin.Descriptor.Name + ")", true);
			IMelnoZaPlugin oldPlugin = currentPlugin;
			ClearCurrentPlugin();
			if (!(plugin is MenuPlugin))
			{
				MelnozaUsageStats.TrackPluginLoad(plugin.Descriptor.Name);
			}
			try
			{
				// Assigned before the checks, so VerifyIntelligentProbes and its message lookup
				// work with the new plug-in.
				currentPlugin = plugin;
				if (plugin.ConverterSupported)
				{
					plugin.Converter = Converter;
				}

				if (plugin is IPropshaftBalancingPlugin)
				{
					// Propshaft balancing plug-ins are refused for product type "4823" with a
					// message. They also stop when VerifyIntelligentProbes returns false.
					if ((Converter != null) && (Converter.Information.ProductType == "4823"))
					{
						MessageBox.Show(string.Format(Velbebex.Common.AppResources.GetString("DeviceNotSupportedInPlugin"), Converter.Information.ProductType, plugin.Descriptor.Title), Application.ProductName);
						return;
					}

					if (!VerifyIntelligentProbes())
					{
						return;
					}
				}

				var pluginControl = plugin.Control;

				// A plug-in without a control is not hosted. The previous plug-in becomes current
				// again, its control back in the plug-in area.
				if (pluginControl == null)
				{
					currentPlugin = oldPlugin;
					if (currentPlugin?.Control != null)
					{
						_pluginPanel.Controls.Add(currentPlugin.Control);
					}
					return;
				}

				pluginControl.Location = new Point(0, 0);
				pluginControl.Dock = DockStyle.Fill;
				pluginControl.Name = "plugin";
				pluginControl.TabIndex = 0;

				try
				{
					// A running converter is stopped before the new control is hosted. Converters
					// that do not implement this are only traced.
					if ((Converter != null) &&
						(Converter.State == DeviceStates.OpenedState || Converter.State == DeviceStates.Streaming))
					{
						Converter.Stop();
					}
				}
				catch (NotImplementedException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Error:Converter is not supported", exception, true);
				}

				try
				{
					if (plugin.SignalSupported)
					{
						// Plug-ins that take signals start with no signal.
						plugin.Signal = null;
					}
				}
				catch (NotImplementedException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Error:Signal is not supported", exception, true);
				}

				var fileSavable = plugin as IBatteryTestPlugin;
				if (fileSavable != null)
				{
					// Battery test plug-ins get this form as their IFileSavable, so they can save
					// through SavePdDataFile.
					fileSavable.FileSavable = this;
				}

				plugin.Message += _feedback;
				var vibrationplugin = plugin as IVibrationAnalyserPlugin;
				if (vibrationplugin != null)
				{
					vibrationplugin.SaveFile += SaveFile;
					vibrationplugin.OnLoadFile += LoadFileFromDialog;
					vibrationplugin.OnPrintPreviewData += PrintPreview;
					vibrationplugin.OnShowDetails += ViewDetails;
					vibrationplugin.LastDirectory += GetLastDirectory;
					vibrationplugin.VehicleCommunicationInterfaceStatusChanged +=
						UpdateCommunicationStatusOnScreen;
					// Vibration analyser plug-ins take F1 away from Help Contents. Every other
					// plug-in gets F1 back.
					menuHelpContents.ShortcutKeys = Keys.None;
				}
				else
				{
					menuHelpContents.ShortcutKeys = Keys.F1;
				}

				// Layout is suspended while the filled control is added, so the form lays out
				// once.
				SuspendLayout();
				_pluginPanel.Controls.Add(pluginControl);
				ResumeLayout();
				try
				{
					menuEdit.Visible = plugin.CopyToClipboardSupported;
				}
				catch (NotSupportedException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Error:Converter is not supported", exception, true);
				}
				catch (NotImplementedException exception)
				{
					Tracer.WriteException(TraceLevel.Error,
						"Error:signal is not supported", exception, true);
				}

				if (plugin.Menu != null)
				{
					// The plug-in menu goes directly before Help, after the fixed menus.
					int index = menuStrip.Items.IndexOf(menuHelp);
					menuStrip.Items.Insert(index, plugin.Menu);
					Tracer.WriteLine(TraceLevel.Info,
						$"Help menu {plugin.Menu} added at position {index}. menu size now {menuStrip.Items.Count}",
						true);
				}

				if (plugin.HelpItems != null && plugin.HelpItems.Length > 0)
				{
					// Items go after the fixed separator, and one new separator follows them. For
					// example, Contents, Sep, About with two items becomes Contents, Sep, A, B,
					// Sep, About: the index starts at 2 and the new separator lands at 4.
					int index = menuHelp.DropDownItems.IndexOf(menuHelpSeperator) + 1;
					foreach (var item in plugin.HelpItems)
					{
						menuHelp.DropDownItems.Insert(index++, item);
						Tracer.WriteLine(TraceLevel.Info,
							$"Help item {item} added at position {index - 1}. Drop down size now {menuHelp.DropDownItems.Count}",
							true);
					}

					menuHelp.DropDownItems.Insert(index,
						new ToolStripSeparator());

					Tracer.WriteLine(TraceLevel.Info,
						$"Help item {"ToolStripSeparator"} added at position {index}. Drop down size now {menuHelp.DropDownItems.Count}",
						true);
				}

				UpdateIntelligentProbeWarning();
			}
			finally
			{
				UpdateApplicationTitle();
			}

			// Reached only on normal completion. The early returns above skip the "plug-in loaded"
			// message.
			HandleMessage(this, new MessageEventArgs(string.Format(Resources.MessagePart_PluginLoaded, currentPlugin.Descriptor.Title)));
		}

		private void UpdateCommunicationStatusOnScreen(object sender,
			VehicleCommunicationInterfaceStatusEventArgs vehicleCommunicationInterfaceStatusEventArgs)
		{
			// Vibration plug-ins report the scan-tool and vehicle states, each with a colour and a
			// text, into the two status labels.
			ToolStripStatusLabelScanToolLabel.ForeColor =
				vehicleCommunicationInterfaceStatusEventArgs.VciColor;
			ToolStripStatusLabelScanToolLabel.Text =
				vehicleCommunicationInterfaceStatusEventArgs.VciStatus;
			ToolStripStatusLabelVehicleLabel.ForeColor =
				vehicleCommunicationInterfaceStatusEventArgs.VehicleColor;
			ToolStripStatusLabelVehicleLabel.Text =
				vehicleCommunicationInterfaceStatusEventArgs.VehicleStatus;
		}

		private void PrintPreview()
		{
			try
			{
				// A plug-in with no print document gets a message instead of a preview.
				MelnoZaPrintDocument doc = currentPlugin.PrintDocument;
				if (doc == null)
				{
					MessageBox.Show(Resources.Message_NothingToPreview,
						Application.ProductName + " " + _errorCaption);
					return;
				}
				FillUpDetailsForPrintPreview(doc);
				var ppd = new PrintPreviewDialog
				{
					Document = doc, StartPosition = FormStartPosition.CenterParent, DesktopLocation = DesktopLocation,
					DesktopBounds = DesktopBounds
				};
				// While the preview is open, the mouse wheel is turned into arrow keys. The
				// handler is removed once ShowDialog returns.
				ppd.MouseWheel += Ppd_MouseWheel;
				ppd.ShowDialog(this);
				ppd.MouseWheel -= Ppd_MouseWheel;
			}
			catch (InvalidPrinterException exception)
			{
				Tracer.WriteException(TraceLevel.Error,
					"Error:" + Resources.Message_PrinterNotFound, exception, true);
				MessageBox.Show(Resources.Message_PrinterNotFound, Application.ProductName + " " + Resources.Caption_Printer, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void Ppd_MouseWheel(object sender, MouseEventArgs e)
		{
			// A positive Delta (wheel away from the user) sends Up, and anything else sends Down.
			SendKeys.Send(e.Delta > 0 ? "{UP}" : "{DOWN}");
		}

		private void PrintPrint()
		{
			try
			{
				// Unlike PrintPreview, this checks HasData rather than the document. It prints
				// only after the user confirms the print dialog.
				if (!currentPlugin.HasData)
				{
					MessageBox.Show(Resources.Message_NothingToPrint,
						Application.ProductName + " " + _errorCaption);
					return;
				}
				MelnoZaPrintDocument doc = currentPlugin.PrintDocument;
				FillUpDetailsForPrintPreview(doc);
				var dialog = new PrintDialog {Document = doc};
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				doc.Print();
			}
			catch (InvalidPrinterException exception)
			{
				Tracer.WriteException(TraceLevel.Error,
					"Error:" + Resources.Message_PrinterNotFound, exception, true);
				MessageBox.Show(Resources.Message_PrinterNotFound, Application.ProductName + " " + Resources.Caption_Printer, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void UpdateApplicationTitle()
		{
			// The application name comes from the application resources, or from the feature
			// lookup when the resources have none. formText caches the result for SetFormTitle.
			var ApplicationName = Velbebex.Common.AppResources.GetString("ApplicationName") ??
			                      FeaturesLookup.GetInstance().GetFeature("ApplicationName");
			if (currentPlugin != null && currentPlugin.Descriptor.Title != string.Empty)
			{
				Text = ApplicationName + " - " + currentPlugin.Descriptor.Title;
			}
			else
			{
				Text = ApplicationName;
			}
			formText = Text;
		}

		/// <summary>
		/// A device passes two gates. First, its product type must be in the fixed list. Second, if
		/// any allow list is configured, the device must be in it; the deny list is consulted only
		/// when no allow list is configured.
		/// </summary>
		private bool GetScopeSupportedByThisVersionOfSoftware(IConverter converter)
		{
			Tracer.WriteLine(TraceLevel.Info, "MainForm.CheckConverterModel(): Allowing all automotive devices.",
				true);

			string productType = converter.Information.ProductType;
			switch (productType)
			{
				case "3223":
				case "4223":
				case "4225":
				case "3423":
				case "4423":
				case "4425":
				case "4323":
				case "4823":
				case "4225A":
				case "4425A":
					break;
				default:
					return false;
			}

		    string allowedDevicesFromFile = Velbebex.Common.AppResources.GetString("AllowDevices");
			string allowedDevicesFromLicense = FeaturesLookup.GetInstance().GetFeature("AllowedDevices");
			// The file list and the license list are joined with a comma. When both are empty the
			// text is just ",", which sends the check to the deny list.
			string append = allowedDevicesFromFile + "," + allowedDevicesFromLicense;
			if (!string.IsNullOrEmpty(append) && !append.Equals(","))
			{
				Tracer.WriteLine(TraceLevel.Info, "MainForm.CheckConverterModel(): AllowDevices=\"" + append + "\"", true);
				string[] allowedDevices = GetOptionStrings(append);
				// The model number is normalised the same way as in GetOptionStrings, so an
				// allowed "PS4425_000" ("4425") matches a device reporting "4425/000". The
				// comparison ignores case.
				string modelNumber = converter.Information.FullModelNumber.Replace("/000", string.Empty)
					.Replace("/0", "/").Replace("/0", "/");

				bool isAllowed = allowedDevices.Any(device => string.Compare(device, modelNumber, StringComparison.InvariantCultureIgnoreCase) == 0);
				
				if (!isAllowed) return false; // don't allow
			}
			else
			{
				string deniedDevicesFromLicense = FeaturesLookup.GetInstance().GetFeature("DeniedDevices");
				if (!string.IsNullOrEmpty(deniedDevicesFromLicense))
				{
					string[] deniedDevices = GetOptionStrings(deniedDevicesFromLicense);
					string converterModelNumber = converter.Information.FullModelNumber.Replace("/000", string.Empty)
						.Replace("/0", "/").Replace("/0", "/");

					bool isDenied = deniedDevices.Any(
						device => string.Compare(device, converterModelNumber, StringComparison.InvariantCultureIgnoreCase) == 0);
					
					if (isDenied) return false; // don't allow
				}
			}

			// if not denied, it's allowed.
			return true;
		}

		private void SetPreferences(object sender, EventArgs e)
		{
			// Created on first use and reused. The handler is attached only in this branch, so it
			// is attached once.
			if (preferencesForm == null)
			{
				preferencesForm = new PreferencesForm(_preferences);
				preferencesForm.NewPreferencesApplied += PreferencesForm_NewPreferencesApplied;
			}
			preferencesForm.ShowDialog(this);
		}

		private void PreferencesForm_NewPreferencesApplied(object sender, EventArgs e)
		{
			// Passes applied preferences on to the hosted plug-in.
			currentPlugin.NewPreferencesAppliedByPreferencesForm();
		}

		private void PluginSelect(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "PluginSelect()", true);
			// The data-loss warning comes first. Refusing it leaves the current plug-in untouched.
			if (!WarnIfCurrentPluginHasReadData())
			{
				return;
			}
			string toSelect = string.Empty;
			if (sender is ToolStripMenuItem menuItem)
			{
				// Buttons and menu items share this handler. Both carry the descriptor name in
				// Tag, and an empty or missing name is ignored.
				toSelect = menuItem.Tag as string;
			}
			else if (sender is Button button)
			{
				toSelect = button.Tag as string;
			}

			if (toSelect != null && !toSelect.Equals(string.Empty))
			{
				SetupPluginWithName(toSelect);
			}
		}

		private bool WarnIfCurrentPluginHasReadData()
		{
			bool proceedWithPluginSelection = true;

			// Asks only when the warning preference is on and the hosted plug-in holds data.
			// Ticking "do not show again" turns the preference off, and the choice to continue is
			// Yes.
			if (_preferences.ShowWarningOnNewTestSelection)
			{
				if (currentPlugin != null)
				{
					if (currentPlugin.HasData)
					{
						
						DialogResult dialogResult = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(CommonResources.Selecting_a_new_test_will_cause_current_test_data_to_be_lost_continue, 
						                                                                                       MessageBoxButtons.YesNo, 
						                                                                                       MessageBoxDefaultButton.Button1, 
						                                                                                       CommonResources.Dont_show_this_message_again, 
						                                                                                       false, 
						                                                                                       out bool doNotShowWarning,
						                                                                                       MessageBoxIcon.Question);

						_preferences.ShowWarningOnNewTestSelection = !doNotShowWarning;
						
						proceedWithPluginSelection = dialogResult == DialogResult.Yes;
					}
				}
			}

			return proceedWithPluginSelection;
		}

		private void SetupDeviceEvents()
		{
			// Cleanup detaches these same five handlers.
			DeviceManager.ProgressChanged += DeviceManager_ProgressChanged;
			DeviceManager.DeviceChanged += DeviceManager_DeviceChanged;
			DeviceManager.EnumerationComplete += DeviceEnumerationComplete;
			DeviceManager.StateRunning += DeviceManager_OnStateRunning;
			DeviceManager.IntelligentProbeStateChanged += UpdateIntelligentProbeWarning;
		}

        private bool VerifyIntelligentProbes()
        {
            // Closes any warning that is already open before checking again. With the GUI
            // suppressed, it returns false without checking, which blocks setup of propshaft
            // balancing plug-ins.
            HandleIntelligentProbes();
            if (MelnoZa.Common.ErrorMessageHandling.ErrorMessageHandler.SuppressGraphicalUserInterface)
            {
                return false;
            }

            // No message means the probes are acceptable, and setup may go on.
            if (!TryGetIntelligentProbeErrorMessage(out string intelligentProbeErrorMessage, out bool dismissableMessage))
            {
                return true;
            }

            // The dialog is sized to fit inside the main form.
            _intelligentProbeErrorMessage = new IntelligentProbeErrorMessage(intelligentProbeErrorMessage, dismissableMessage)
                                            {
                                                MaximumSize = Size
                                            };

            _intelligentProbeErrorMessage.ShowDialog(this);
            // The null check is needed because, during the modal loop, a queued
            // UpdateIntelligentProbeWarning can run VerifyIntelligentProbes, which disposes this
            // dialog and clears the field.
            if (_intelligentProbeErrorMessage != null && _intelligentProbeErrorMessage.Cancelled)
            {
                // If the user cancels, the dialog is released and the menu plug-in replaces the
                // current one.
                HandleIntelligentProbes();
                CreateAndSetupSplashPlugIn();
                return false;
            }

            return true;
        }

		private bool TryGetIntelligentProbeErrorMessage(out string errorMessage, out bool dismissable)
		{
			dismissable = true;
			// With no converter the statuses are null, and the plug-in alone decides on the
			// message.
			var probeStatuses = Converter?.GetChannelProbeStatuses();
			if (probeStatuses?.FirstOrDefault(status => status != null && status.IsConnected && status.RequiresPower && status.IsPowered == false) != null)
			{
				// The attached converter/scope *HAS* reported a probe attachment, but isn't 
				// drawing the power that is necessary to assist the scope in doing its job.
				var appResourceProvider = SimpleIoC.Current.Resolve<NorleFen.Resources.IAppResourceProvider>();
				errorMessage = $"{appResourceProvider.GetString(NorleFen.Resources.ResourceBundles.AppMessages, "ExceededPower")}{Environment.NewLine}{appResourceProvider.GetString(NorleFen.Resources.ResourceBundles.AppMessages, "ExceededPowerRemoveProbes")}"; 

				// The power shortage message cannot be dismissed. Plug-in messages keep the
				// dismissable default.
				dismissable = false;
			}
			else
			{
				// The plug-in produces its own message from the probe statuses, its title and the
				// device. A blank result means no warning.
				errorMessage = currentPlugin.GetIntelligentProbeErrorMessage(probeStatuses, currentPlugin.Descriptor.Title, Converter);
			}

			return (false == string.IsNullOrWhiteSpace(errorMessage));
		}

		/// <summary>
		/// Close the intelligent probe warning form if it is currently open. 
		/// </summary>
		private void HandleIntelligentProbes()
		{
			if (_intelligentProbeErrorMessage != null)
			{
				_intelligentProbeErrorMessage.Dispose();
				_intelligentProbeErrorMessage = null;
			}
		}

		/// <summary>
		/// Re-checks the intelligent probes of the active plugin on the UI thread, showing a warning if applicable.
		/// </summary>
		private void UpdateIntelligentProbeWarning()
		{
			// Called from a device event off the UI thread, it re-posts itself. Before the handle
			// exists, it runs directly on the calling thread.
			if (IsHandleCreated)
			{
				if (InvokeRequired)
				{
					BeginInvoke(new Action(UpdateIntelligentProbeWarning));

					return;
				}
			}

			VerifyIntelligentProbes();
		}

		private void DeviceManager_OnStateRunning(object sender, EventArgs e)
		{
			// The saved-version label refers to a loaded file, so it is cleared when the device
			// starts running.
			ToolStripStatusLabelSavedVersion.Text = string.Empty;
        }

		private void HandleMessage(object sender, MessageEventArgs args)
		{
			// DoEvents lets the label repaint while long synchronous work is still running on the
			// UI thread.
			isStatusLabelForMessagesSet = true;
			ToolStripStatusLabelInfoLabel.Text = args.Message;
			Application.DoEvents();
		}

		private void MenuFile_DropDownOpening(object sender, EventArgs e)
		{
			// Rebuilt on every opening. Import is always hidden. Save, Export, Print and Preview
			// appear according to the plug-in's capabilities and are enabled only when it holds
			// data.
			menuFileSave.Visible = currentPlugin.LoadSaveSupported;
			menuFileSave.Enabled = currentPlugin.HasData;
			menuFileLoadSaveSeperator.Visible = menuFileLoad.Visible = true;
			bool exportSupported = currentPlugin.FileExportSupport.ExportSupported;
			bool importSupported = false;
			bool exportAvailable = currentPlugin.HasData;
			bool plugInConvertsForExport = false;
			menuFileExport.Visible = exportSupported;
			menuFileExport.Enabled = exportAvailable;
			menuFileEntry.Visible = importSupported;
			menuFileSeperator3.Visible = importSupported || plugInConvertsForExport;
			menuFileSeperator1.Visible = menuFilePrint.Visible = menuFilePrintPreview.Visible =
				currentPlugin.PrintingSupported;
			if (currentPlugin.PrintingSupported)
			{
				menuFilePrint.Enabled =
					menuFilePrintPreview.Enabled = currentPlugin.HasData;
			}
		}

		private void MenuFile_DropDownClosed(object sender, EventArgs e)
		{
			Application.DoEvents();
		}

		private void MenuPrintPreviewClick(object sender, EventArgs e)
		{
			PrintPreview();
		}

		private void MenuPrintClick(object sender, EventArgs e)
		{
			PrintPrint();
		}

		private void ButtonClick(object sender, EventArgs e)
		{
			// Closing the form runs OnClosed and with it the shutdown tasks in Cleanup.
			Close();
		}

		/// <summary>
		/// Also reached from vibration plug-ins through their OnLoadFile event. The chosen path is
		/// wrapped in a parser and passed to LoadFile.
		/// </summary>
		private void LoadFileFromDialog()
		{
			Tracer.WriteLine(TraceLevel.Info, "menuFileLoad_Click", true);
			Cursor cursor = Cursor;
			try
			{
				Application.DoEvents();
				if (currentPlugin != null)
				{
					OpenFileDialog.Title = _openCaption;
					OpenFileDialog.Filter = TestDataFileFilter;
					OpenFileDialog.InitialDirectory = SaveDirectory;
					OpenFileDialog.FileName = string.Empty;
					if (OpenFileDialog.ShowDialog(this) == DialogResult.OK)
					{
						// The save directory follows the folder the user opened from.
						SaveDirectory = new FileInfo(OpenFileDialog.FileName).DirectoryName;
						Cursor = Cursors.WaitCursor;
						ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Loading;
						Application.DoEvents();
						isStatusLabelForMessagesSet = false;

						var openFileParameters = new CommandLineParser(new[] { OpenFileDialog.FileName });
						LoadFile(openFileParameters);
					}
				}
				else
				{
					Tracer.WriteLine(TraceLevel.Info, "Error:menuFileLoad_Click(): No plug-in is loaded.",
						true);
					MessageBox.Show(Resources.Message_NoPluginLoaded,
						Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				}

				if (!isStatusLabelForMessagesSet)
				{
					ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Done;
					Application.DoEvents();
				}
			}
			finally
			{
				Cursor = cursor;
			}
		}

		private void MenuFileLoad_Click(object sender, EventArgs e)
		{
			LoadFileFromDialog();
		}

		private void ImportHawkFile(string command)
		{
			Tracer.WriteLine(TraceLevel.Info, "ImportFile(\"" + command + "\")", true);
			var fileInfo = new FileInfo(command);

			// The plug-in receives only the path and reads the file itself.
			currentPlugin.ImportRawFileData(command);
		}

		private void LoadFile(CommandLineParser commandLineParser)
		{
			// Only .pddata files are loaded, with the extension compared ignoring case. Errors are
			// reported to the user and to the log. openedFile and the title are updated only after
			// a successful load.
			Tracer.WriteLine(TraceLevel.Info,
				"LoadFile(filename=\"" + commandLineParser.FilenameForLoading + "\")", true);
			var fileInfo = new FileInfo(commandLineParser.FilenameForLoading);

			string caption = Application.ProductName + CommonResources.MainForm_LoadFile__File_Load_Error;

			if (fileInfo.Extension.Equals(".pddata", StringComparison.InvariantCultureIgnoreCase))
			{
				try
				{
					LoadPDDataFile(commandLineParser);
					openedFile = commandLineParser.FilenameForLoading;
					SetFormTitle(openedFile);
				}
				catch (Exception exception)
				{
					var errorMessageDetails =
						new ErrorMessageDetails(
							string.Format(Resources.MainForm_UnableToLoadFile, commandLineParser.FilenameForLoading,
								exception.Message), caption, MessageBoxIcon.Exclamation);
					ErrorMessageHandler.ReportError(exception, ReportActions.ReportToUser | ReportActions.WriteToLogFile,
						errorMessageDetails);
				}
			}
			else
			{
				var errorMessageDetails = new ErrorMessageDetails(
					Resources.Message_UnknowFileExtension,
					caption, MessageBoxIcon.Exclamation);

				// The application-error exit code goes with the report, which matters when the
				// file came from the command line.
				ErrorMessageHandler.ReportError(ReportActions.ReportToUser | ReportActions.WriteToLogFile,
					errorMessageDetails, CommandLineExitCode.ApplicationError);
			}
		}

		private void SetFormTitle(string filename)
		{
			// Set form title
			string shortName = Path.GetFileName(filename);

			Text = formText + " [" + shortName + "]";
		}

		private void SaveFileSettings(BinaryWriter writer)
		{
			// Builds a "FileSettings" element holding the FileVersion node and writes it as one
			// length-prefixed string. Flush is needed before ToArray so that the writer's buffered
			// output is in the memory stream.
			using (var memoryStream = new MemoryStream())
			{
				using (XmlWriter xmlWriter = new XmlTextWriter(memoryStream, new UTF8Encoding()))
				{
					xmlWriter.WriteStartElement(FileSettingsNode);
					XmlHelper.WriteNode(xmlWriter, FileVersionKey, fileVersion);
					xmlWriter.WriteEndElement();
					xmlWriter.Flush();

					byte[] xmlBytes = memoryStream.ToArray();
					string xmlString = System.Text.Encoding.UTF8.GetString(xmlBytes);
					writer.Write(xmlString);
				}
			}
		}

		/// <summary>
		/// Load a PDDATA file onto the main form, switching to the plugin that saved the file if it is not the active one.
		/// </summary>
		/// <param name="commandLineParser">The <see cref="CommandLineParser"/> instance providing configuration for any load operation.</param>
		private void LoadPDDataFile(CommandLineParser commandLineParser)
		{
			// Resets every common option first, so values missing from the file fall back to their
			// defaults instead of keeping those of the previous test.
			if (commandLineParser == null)
			{
				throw new ArgumentNullException(nameof(commandLineParser));
			}

			Tracer.WriteLine(TraceLevel.Info,
				"LoadPDDataFile(\"" + commandLineParser.FilenameForLoading + "\")", true);

			// A conversion run loads without a progress window.
			LoadingProgressWindowsRequirements loadingProgressWindowsRequirements =
				!commandLineParser.AtfxConversionRequested
					? LoadingProgressWindowsRequirements.ShowProgressWindow
					: LoadingProgressWindowsRequirements.NoProgressWindow;


			// Making sure to have a valid CommonOptions in the IoC
			var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
			commonOptions.ResetAllOptionsToDefaultValues();

			var returnValue = true;
			AppendedFileDataReader appendedFileReader;
			using (var stream = new FileStream(commandLineParser.FilenameForLoading, FileMode.Open, FileAccess.Read))
			{
				// The appended-data reader is created on the same stream before any reading, and
				// SetStreamToNull detaches it once reading ends. LoadingComplete still receives it
				// after the file is closed.
				appendedFileReader = new AppendedFileDataReader(stream);
				using (var binaryReader = new BinaryReader(stream))
				{
					long fileStartingPosition = binaryReader.BaseStream.Position;
					string type = binaryReader.ReadString();
					// Files with a "MelnoZa" prefix carry a header. Any other first string is a
					// plug-in name written with no header. Only "MelnoZaFile" carries settings and
					// options; other "MelnoZa..." types go straight to the plug-in data.
					if (type.StartsWith("MelnoZa"))
					{
						if (type == "MelnoZaFile")
						{
							ReadFileSettings(binaryReader);
							// Options are read only for "MelnoZaFile". They follow the file
							// settings and are then marked valid, so printing does not prompt for
							// details.
							LoadCommonOptions(binaryReader, commonOptions);
							commonOptions.Valid = true;
						}

						// A false result means the plug-in named in the file is not installed.
						// LoadingComplete is then skipped.
						returnValue = LoadPDData(commandLineParser, binaryReader, appendedFileReader,
						commandLineParser.FilenameForLoading, loadingProgressWindowsRequirements);

						ToolStripStatusLabelSavedVersion.Text = currentFileVersion == defaultFileVersion
							? string.Empty
							: string.Format(CommonResources.SavedWith, currentFileVersion);
					}
					else
					{
						// Rewound so the plug-in reads its own name as the first string of its
						// data.
						binaryReader.BaseStream.Position = fileStartingPosition;
						if (PluginLoader.FindByName(type))
						{
							// A file from another installed plug-in switches to that plug-in, with
							// the parser as its startup parameters. A name that is not installed
							// is skipped without a message.
							if (type != currentPlugin.Descriptor.Name)
							{
								IMelnoZaPluginDescriptor pluginDescriptor =
									PluginLoader.GetDescriptor(type).Copy();
								pluginDescriptor.StartupParameters = commandLineParser;
								SetupPlugin(PluginLoader.CreatePlugin(pluginDescriptor));
								Application.DoEvents();
							}

							currentPlugin.LoadFromBinaryReader(binaryReader, currentFileVersion, appendedFileReader,
								commandLineParser.FilenameForLoading, loadingProgressWindowsRequirements);
						}
					}
				}

				appendedFileReader.SetStreamToNull();
			}

			if (returnValue && currentPlugin != null)
			{
				currentPlugin.LoadingComplete(commandLineParser, appendedFileReader);
			}
		}

		private void ReadFileSettings(BinaryReader reader)
		{
			// The marker 1020 means that an XML settings string follows. Any other value is the
			// major number of the old header, which must be 1.0. For example, the ints 2 and 0
			// throw with "1.0" expected and "2.0" found, and the caller then reports the error.
			int majorVersion = reader.ReadInt32();
			if (majorVersion == XmlFileSettingsVersion)
			{
				// The meat of the file settings lies in the xml node that follows the version.
				ReadFileSettingsXmlNode(reader);
				return;
			}

			// The old header carries no file version, so the version shown and passed to the
			// plug-in is the default.
			currentFileVersion = defaultFileVersion;
			int minorVersion = reader.ReadInt32();
			if (majorVersion != 1 || minorVersion != 0)
			{
				throw new Exception(string.Format(Resources.MainForm_ExpectedFileVersion, "1.0",
					string.Format("{0}.{1}", majorVersion, minorVersion)));
			}
		}

		private bool LoadPDData(CommandLineParser commandLineParser, BinaryReader reader, AppendedFileDataReader appendedFileReader,
			string filenameForLoading,
			LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
		{
			bool returnValue = true;
			// Peeks at the plug-in name and rewinds, so LoadFromBinaryReader starts at that name.
			long fileStartingPosition = reader.BaseStream.Position;
			string type = reader.ReadString();
			reader.BaseStream.Position = fileStartingPosition;
			if (type == currentPlugin.Descriptor.Name)
			{
				ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Loading;
				Application.DoEvents();

				currentPlugin.LoadFromBinaryReader(reader, currentFileVersion, appendedFileReader,
					filenameForLoading, loadingProgressWindowsRequirements);
			}
			else
			{
				if (PluginLoader.FindByName(type))
				{
					IMelnoZaPluginDescriptor pluginDescriptor =
						PluginLoader.GetDescriptor(type).Copy();
					pluginDescriptor.StartupParameters = commandLineParser;
					// Switches the hosted plug-in to the one that saved the file before it reads
					// the data.
					SetupPlugin(PluginLoader.CreatePlugin(pluginDescriptor));

					currentPlugin.LoadFromBinaryReader(reader, currentFileVersion, appendedFileReader,
						filenameForLoading, loadingProgressWindowsRequirements);
				}
				else
				{
					// The data is not read when the plug-in is missing. Returning false tells
					// LoadPDDataFile to skip LoadingComplete.
					MessageBox.Show(string.Format(Resources.MainForm_LoadingFileForMissingPlugin, type),
						Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					returnValue = false;
				}
			}

			return returnValue;
		}

		private void ReadFileSettingsXmlNode(BinaryReader reader)
		{
			try
			{
				string value = reader.ReadString();
				// With a null resolver, the parser resolves no external entities or DTDs.
				XmlDocument xmlDocument = new XmlDocument { XmlResolver = null };
				xmlDocument.LoadXml(value);
				var fileVersionText =
					XmlHelper.ReadNode(xmlDocument.SelectSingleNode(FileSettingsNode), FileVersionKey,
						defaultFileVersion.ToString());

				currentFileVersion = new System.Version(fileVersionText);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(TraceLevel.Error, "Unable to load file xml settings from .pddata file.", ex, true);
			}
		}

		private void MenuFileExport_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "menuFileExport_Click()", true);
			Cursor cursor = Cursor;
			try
			{
				// As with drops, export without a plug-in shows a warning and exits the
				// application.
				if (currentPlugin == null)
				{
					Tracer.WriteLine(TraceLevel.Info, "No active plug-in. (A)", true);
					MessageBox.Show(Resources.MainForm_NoPluginLoad_ExitProgram, Application.ProductName + " " + _errorCaption,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Application.Exit();
					return;
				}

				// Only the plug-in's FileExportSupport path is used here. Anything else is only
				// traced.
				if (currentPlugin.FileExportSupport.ExportSupported)
				{
					ExportData();
					return;
				}
				Tracer.WriteLine(TraceLevel.Info,
					"Error:menuFileExport_Click(): This Function is not supported in release mode.", true);
			}
			finally
			{
				Cursor = cursor;
			}
		}

		private void ExportSignals()
		{
			SaveFileDialog.Title = _exportCaption;
			SaveFileDialog.InitialDirectory = SaveDirectory;
			// The default name is the current date as yyMMdd, an underscore and the plug-in name,
			// numbered by GetTemporaryExportFileName.
			string defaultFilename = DateTime.Now.ToString("yyMMdd") + "_" + currentPlugin.Descriptor.Name;
			if (currentPlugin.SignalExportSupported)
			{
				Signal[] signals = currentPlugin.ExportSignal();
				if (signals == null || signals.Length == 0)
				{
					MessageBox.Show(Resources.Message_NoDataToExport, Application.ProductName);
					return;
				}
				ToolStripStatusLabelInfoLabel.Text = Resources.Caption_ExportingData;
				isStatusLabelForMessagesSet = false;
				// A single signal gets the Signal filter. Several signals get the Signals filter.
				if (signals.Length == 1)
				{
					SaveFileDialog.Filter = "Signal (*.Signal)|*.Signal";
					SaveFileDialog.DefaultExt = ".Signal";
					SaveFileDialog.FileName = GetTemporaryExportFileName(SaveFileDialog.InitialDirectory,
						defaultFilename, SaveFileDialog.DefaultExt);
					if (SaveFileDialog.ShowDialog(this) == DialogResult.OK)
					{
						Cursor = Cursors.WaitCursor;
						Application.DoEvents();
						string file = SaveFileDialog.FileName;
						// Only the text after the last '.' is checked. "signal", compared ignoring
						// case, saves in the native format, and any other extension writes
						// tab-delimited text; for example, "run.txt" gives "txt" and a text file.
						if (file.Substring(file.LastIndexOf('.') + 1).Equals("signal", StringComparison.InvariantCultureIgnoreCase))
						{
							Signal.Save(file, signals[0]);
						}
						else
						{
							SignalExport.ToDelimitedTextFile(file, '\t', new[] { (BrivaVik.Signals.Signal1) signals[0] });
						}
					}
				}
				else
				{
					SaveFileDialog.Filter = "Signals (*.Signals)|*.Signals";
					SaveFileDialog.DefaultExt = ".Signals";
					SaveFileDialog.FileName = GetTemporaryExportFileName(SaveFileDialog.InitialDirectory, defaultFilename,
						SaveFileDialog.DefaultExt);

					if (SaveFileDialog.ShowDialog(this) == DialogResult.OK)
					{
						Cursor = Cursors.WaitCursor;
						Application.DoEvents();

						string filePath = SaveFileDialog.FileName;
						if (filePath.Substring(filePath.LastIndexOf('.') + 1).Equals("Signals", StringComparison.InvariantCultureIgnoreCase))
						{
							Signal.Save(filePath, signals);
						}
						else
						{
							BrivaVik.Signals.Signal1[] rsignals = new BrivaVik.Signals.Signal1[signals.Length];
							for (int i = 0; i < signals.Length; i++)
							{
								rsignals[i] = (BrivaVik.Signals.Signal1) signals[i];
							}
							Signal.Save(filePath, (Signal) rsignals[0]);
						}
					}
				}

				if (!isStatusLabelForMessagesSet)
				{
					ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Done;
					return;
				}
			}
			else if (currentPlugin.SignalSupported)
			{
				// A plug-in whose signal is null has nothing to export, so a message is shown
				// instead.
				if (currentPlugin.Signal == null)
				{
					MessageBox.Show(Resources.Message_NoDataToExport,
						Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
					return;
				}
				ToolStripStatusLabelInfoLabel.Text = Resources.Caption_ExportingData;
				isStatusLabelForMessagesSet = false;
				SaveFileDialog.Filter = "Signal (*.Signal)|*.Signal";
				SaveFileDialog.DefaultExt = ".Signal";
				SaveFileDialog.FileName = GetTemporaryExportFileName(SaveFileDialog.InitialDirectory, defaultFilename,
					SaveFileDialog.DefaultExt);
				if (SaveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					Cursor = Cursors.WaitCursor;
					Application.DoEvents();
					string file = SaveFileDialog.FileName;
					if (file.Substring(file.LastIndexOf('.') + 1).Equals("signal", StringComparison.InvariantCultureIgnoreCase))
					{
						Signal.Save(file, currentPlugin.Signal);
					}
					else
					{
						SignalExport.ToDelimitedTextFile(file, '\t', new[] { (BrivaVik.Signals.Signal1) currentPlugin.Signal });
					}
				}
				if (!isStatusLabelForMessagesSet)
				{
					ToolStripStatusLabelInfoLabel.Text = Resources.Caption_Done;
				}
			}
		}

		private void ExportData()
		{
			ExportFile.Title = _exportCaption;
			ExportFile.InitialDirectory = SaveDirectory;
			// The plug-in supplies both the filter string and the formats. They must be in the
			// same order.
			FileExportSupport fileExportSupport = currentPlugin.FileExportSupport;
			string filter = fileExportSupport.GetSaveDialogFilter();
			ExportFile.Filter = filter;
			ExportFile.FileName = Path.GetFileNameWithoutExtension(openedFile);
			if (ExportFile.ShowDialog() == DialogResult.OK)
			{
				FileExportFormat[] fileExportFormats = fileExportSupport.GetFileExportFormats();
				// FilterIndex is 1-based while the array is 0-based, so choosing the second filter
				// selects fileExportFormats[1].
				int filterIndex = ExportFile.FilterIndex - 1;
				FileExportFormat fileExportFormat = fileExportFormats[filterIndex];
				Cursor = Cursors.WaitCursor;
				fileExportSupport.Export(ExportFile.FileName, fileExportFormat, false);
			}
		}

		private void MenuFile_Click(object sender, EventArgs e)
		{
			// Only traces. The import item it serves is always hidden by MenuFile_DropDownOpening.
			Tracer.WriteLine(TraceLevel.Info, "menuFileImport_Click()", true);
			Tracer.WriteLine(TraceLevel.Info, "Error:menuFileImport_Click(): This Function is not supported in release mode.",
				true);
		}

		private void menuFileSave_Click(object sender, EventArgs e)
		{
			SaveFile(false);
		}

		/// <summary>
		/// In interactive mode the details dialog opens first, then the save dialog. After progress
		/// tracking, no dialog opens: the file goes straight into SaveDirectory under a generated
		/// name, and the directory is created if needed. Cancelling the dialog saves nothing but
		/// still runs the finally block.
		/// </summary>
		private void SaveFile(bool saveAfterProgressTracking)
		{
			Tracer.WriteLine(TraceLevel.Info, "menuFileSave_Click()", true);
			Cursor cursor = Cursor;
			string savingFileName = null;
			try
			{
				Application.DoEvents();
				if (!saveAfterProgressTracking)
				{
					MenuView_Details_Click(this, null);
				}

				// If OEM type is set to ATech, include Serial Number in the filename; else don't
				string snValue = string.Empty;
				// For the ATech OEM type, the vehicle id and an underscore prefix the name. For
				// example, id "ABC123" and fragment "_Test" give "ABC123_" + yyMMdd + "_Test",
				// then "_001.pddata".
				if (Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("OemType"), out OemType oemFlag) &&
				    oemFlag == OemType.ATech)
				{
					snValue = SimpleIoC.Current.Resolve<ICommonOptions>()?.Option("vehicle.id").Value as string;
					if (!string.IsNullOrEmpty(snValue))
					{
						snValue += "_";
					}
				}
				string defaultFileName = $"{snValue}{DateTime.Now:yyMMdd}{currentPlugin.Descriptor.FilenameFragment}";

				SaveFileDialog.Title = _saveCaption;
				SaveFileDialog.Filter = TestDataFileFilterForSaveDialog;
				SaveFileDialog.InitialDirectory = SaveDirectory;
				SaveFileDialog.DefaultExt = ".pddata";
				// Only a file name. The automatic path combines it with the save directory.
				string temporaryFileName = GetTemporaryExportFileName(SaveFileDialog.InitialDirectory, defaultFileName, SaveFileDialog.DefaultExt);
				SaveFileDialog.FileName = temporaryFileName;
				if (!saveAfterProgressTracking && SaveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					SaveDirectory = new FileInfo(SaveFileDialog.FileName).DirectoryName;
					Cursor = Cursors.WaitCursor;
					Application.DoEvents();

					savingFileName = SaveFileDialog.FileName;
					SavePdDataFile(savingFileName);
				}
				else if (saveAfterProgressTracking)
				{
					var directory = SaveDirectory;

					try
					{
						Directory.CreateDirectory(directory);
					}
					catch (Exception exception)
					{
						Tracer.WriteException(TraceLevel.Error, "Unable to create directory ahead of saving file: " + directory, exception, true);
						// Rethrown to the outer catch. savingFileName is still null then, so no
						// file is deleted.
						throw;
					}

					savingFileName = Path.Combine(directory, temporaryFileName);
					SavePdDataFile(savingFileName);
				}
			}
			catch (Exception exception)
			{
				Tracer.WriteException(TraceLevel.Error, "File saving exception occurred", exception, true);

				// A failed save deletes the file that was being written, if writing had begun.
				if (savingFileName != null)
				{
					DeleteFileIfSaveCompromised(savingFileName,
						"Unable to delete file following an error during saving: " + savingFileName);
				}

				MessageBox.Show(string.Format(Resources.MainForm_UnableToSave, SaveFileDialog.FileName),
					Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);

				HandleMessage(this, new MessageEventArgs(string.Empty));
			}
			finally
			{
				Cursor = cursor;
				// Vibration plug-ins are always told that saving has finished. After an automatic
				// save, capture is restarted.
				var deviceViaPlugin = currentPlugin as IVibrationAnalyserPlugin;
				if (deviceViaPlugin != null)
				{
					deviceViaPlugin.SaveCompleted();
					if (saveAfterProgressTracking)
					{
						deviceViaPlugin.StartCapture();
					}
				}
			}
		}

		private void menuPlugins_DropDownOpening(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "menuPlugins_DropDownOpening()", true);
			// The hosted plug-in is ticked by comparing the item's text with its title.
			for (int i = 0; i < menuPlugins.DropDownItems.Count; i++)
			{
				((ToolStripMenuItem) menuPlugins.DropDownItems[i]).Checked =
					menuPlugins.DropDownItems[i].Text == currentPlugin.Descriptor.Title;
			}
		}

		private void menuPlugins_DropDownClosed(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "menuPlugins_DropDownClosed()", true);
			Application.DoEvents();
		}

		private void ViewDetails()
		{
			var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
			var detailsForm = new DetailsForm();
			// Seeds the vehicle id and sets defaultResult when the user chose the VIN acquired
			// from the vehicle.
			AddDetailsOptionsToDetailsForm(commonOptions, out var defaultResult, detailsForm);

			// Make, model, year and notes are seeded only when the acquired VIN was not chosen.
			if (defaultResult == false)
			{
				if (commonOptions.Contains("vehicle.make"))
				{
					detailsForm.VehicleMake = commonOptions.Option("vehicle.make").Value as VehicleLibrary.Make;
				}

				if (commonOptions.Contains("vehicle.model"))
				{
					detailsForm.VehicleModel = commonOptions.Option("vehicle.model").Value as VehicleLibrary.Model;
				}

				if (commonOptions.Contains("vehicle.year"))
				{
					detailsForm.VehicleYear = commonOptions.Option("vehicle.year").Value as string;
				}

				if (commonOptions.Contains("test.notes"))
				{
					detailsForm.Notes = commonOptions.Option("test.notes").Value as string;
				}
			}

			// Cancelling leaves the options and their Valid flag unchanged.
			if (detailsForm.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			UpdateDetailsOptions(commonOptions, detailsForm);

			// Marks the details as entered, so printing no longer prompts for them.
			commonOptions.Valid = true;
		}

		/// <summary>
		/// Seeds the supplied <paramref name="detailsForm"/> with the vehicle ID held in <paramref name="commonOptions"/>,
		/// or with the VIN acquired by the active plugin where applicable.
		/// </summary>
		/// <param name="commonOptions">The <see cref="ICommonOptions"/> holding the stored details.</param>
		/// <param name="defaultResult">Set when the user chose to use the VIN acquired from the vehicle.</param>
		/// <param name="detailsForm">The <see cref="DetailsForm"/> to populate.</param>
		private void AddDetailsOptionsToDetailsForm(ICommonOptions commonOptions, out bool defaultResult,
			DetailsForm detailsForm)
		{
			// Nothing is seeded when the options have no "vehicle.id". defaultResult is set only
			// by the plug-in's UseAcquiredVin.
			defaultResult = false;
			string storedVehicleId = null;

			bool previouslySetVehicleIdCameFromObd = PreviouslySetVehicleIdCameFromObd(commonOptions, false);
			bool storedObdSourcedVehicleIdHasContextuallyRelevantMarriage = false;

			if (commonOptions.Contains("vehicle.id"))
			{
				string displayedVehicleId = commonOptions.Option("vehicle.id").Value as string;
				// The stored id counts as OBD-sourced only if its stored hash still matches. Only
				// then is it offered as the previously attached id.
				CheckThatDisplayedObdSourcedVehicleIdHasNotBeenEdited(commonOptions, displayedVehicleId,
					ref previouslySetVehicleIdCameFromObd);
				if (previouslySetVehicleIdCameFromObd)
				{
					storedVehicleId = displayedVehicleId;
				}

				string vin = string.Empty;

				// The plug-in's VIN is used only for live data, not for data loaded from a file.
				if (currentPlugin is IVibrationAnalyserPlugin plugin && 
				    plugin.RecordedDataOriginatedWithAFileLoadOperation == false)
				{
					if (plugin.HasVin)
					{
						// The VIN is taken when no id is shown, when the ids are equal, or when
						// the user agrees. Short-circuiting means UseAcquiredVin is asked only
						// when a different, non-empty id is shown.
						if (string.IsNullOrEmpty(displayedVehicleId) || displayedVehicleId.Equals(plugin.Vin) == true ||
						    (defaultResult = plugin.UseAcquiredVin(displayedVehicleId)))
						{
							vin = plugin.Vin;
							storedObdSourcedVehicleIdHasContextuallyRelevantMarriage = true;
						}
					}
				}

				if (string.IsNullOrEmpty(vin))
				{
					vin = displayedVehicleId;
				}

				detailsForm.VehicleId = vin;
				// The current OBD id is shown only when the plug-in's VIN was used. The previous
				// OBD id is hidden once the user chose the acquired VIN.
				detailsForm.VehicleIdFromCurrentlyAttachedObd =
					storedObdSourcedVehicleIdHasContextuallyRelevantMarriage ? vin : null;
				detailsForm.VehicleIdFromPreviouslyAttachedObd =
					defaultResult ? null : storedVehicleId;
			}
		}

		private void MenuView_Details_Click(object sender, EventArgs e)
		{
			ViewDetails();
		}
		
		private void MenuHelp_Click(object sender, EventArgs e)
		{
			MelnoZaHelp.ShowHelp(HelpNavigator.TableOfContents);
		}

		private void MenuHelpAbout_Click(object sender, EventArgs e)
		{
			using (var aboutForm = new AboutForm())
			{
				aboutForm.ShowDialog(this);
			}
		}
		
		private void QuerySavingVehicleLibrary()
		{
			Tracer.WriteLine(TraceLevel.Info, "Shutdown Task: Saving vehicle library.", true);
			// Writes the library to the path set in LoadVehicles, even if no file existed at
			// startup.
			VehicleLibrary.Save(vehicles);
		}

		private void QuerySavingPreferences()
		{
			Tracer.WriteLine(TraceLevel.Info, "Shutdown Task: Saving preferences.", true);
			_preferences.Save();
		}

		private void QueryAbortingPlugin()
		{
			if (currentPlugin != null)
			{
				Tracer.WriteLine(TraceLevel.Info, "Shutdown Task: Aborting Plugin.", true);
				// Stops the hosted plug-in as part of shutdown.
				currentPlugin.Abort();
			}
		}

		private void QueryClosingDevice()
		{
			Tracer.WriteLine(TraceLevel.Info, "Shutdown Task: Closing the device.", true);
			DeviceManager.CloseDevice();
		}

		/// <summary>
		/// Performs cleanup actions when the form is closing
		/// </summary>
		private void Cleanup()
		{
			// The static DeviceManager events are detached first, so no device event reaches the
			// closing form.
			DeviceManager.ProgressChanged -= DeviceManager_ProgressChanged;
			DeviceManager.DeviceChanged -= DeviceManager_DeviceChanged;
			DeviceManager.EnumerationComplete -= DeviceEnumerationComplete;
			DeviceManager.StateRunning -= DeviceManager_OnStateRunning;
			DeviceManager.IntelligentProbeStateChanged -= UpdateIntelligentProbeWarning;

            // These run in order: vehicle library, preferences, plug-in abort, device close,
            // application logs.
            Action[] actions =
			{
				QuerySavingVehicleLibrary,
				QuerySavingPreferences,
				QueryAbortingPlugin,
				QueryClosingDevice,
				AssuredSavingOfTheAppInfoLog
			};

			// Assures that all applicable methods will be invoked despite an exception being thrown.
			foreach (Action action in actions)
			{
				// Each task has its own try, so one failure is traced and the remaining tasks
				// still run.
				try
				{
					action();
					Tracer.WriteLine(TraceLevel.Info, "Shutdown Task Completed Successfully.", true);
				}
				catch (Exception exception)
				{
					Tracer.WriteLine(TraceLevel.Info, $"Shutdown Task: Exception occurred on {action.Method.Name}. See below.", true);
					Tracer.WriteException(TraceLevel.Error, exception.Message, exception, true);
				}
			}
		}

		private void AssuredSavingOfTheAppInfoLog()
		{
			CustomLogger.SaveAppLogs();
		}

		private void CopyClick(object sender, EventArgs e)
		{
			try
			{
				// Plug-ins that cannot copy throw NotSupportedException, which becomes a warning
				// message.
				currentPlugin.CopyToClipboard();
			}
			catch (NotSupportedException)
			{
				MessageBox.Show(Resources.Message_CopyToClipBoardNotSupported, Application.ProductName + " " + _errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void MenuEdit_DropDownOpening(object sender, EventArgs e)
		{
			// Copy is enabled only while the plug-in has something to copy.
			menuEditCopy.Enabled = currentPlugin.HasCopyData;
		}

		private void OnShown(object sender, EventArgs e)
		{
			// With exactly one plug-in installed, it is selected automatically instead of staying
			// on the menu plug-in.
			if (PluginLoader.PluginDescriptors.Length == 1)
			{
				SetupPluginWithName(PluginLoader.PluginDescriptors[0].Name);
			}

			// A conversion run loads its file here and returns, so the first-run dialog never
			// appears.
			if (ConversionRequested)
			{
				TryLoadFilesFromCommandLine();
				return;
			}

			// With no driver family supported, device enumeration never completes, so a file named
			// on the command line is loaded here.
			if (noDriverFamilySupported)
			{
				TryLoadFilesFromCommandLine();
			}

			// The first-run dialog appears only until a usage statistics preference has been
			// recorded.
			if (!((UsageStatsManager)MelnozaUsageStats.Instance).Preferences.HasSetPreference)
			{
				using (var dialog = new FirstRunDialog())
				{
					dialog.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Initializes the components on this form, such as menus and status bar labels
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
			statusStrip = new System.Windows.Forms.StatusStrip();
			ToolStripStatusLabelInfoLabel = new System.Windows.Forms.ToolStripStatusLabel();
			ToolStripStatusLabelScanToolLabel = new System.Windows.Forms.ToolStripStatusLabel();
			ToolStripStatusLabelVehicleLabel = new System.Windows.Forms.ToolStripStatusLabel();
			ToolStripProgressBarProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			ToolStripStatusLabelSavedVersion = new System.Windows.Forms.ToolStripStatusLabel();
			ToolStripStatusLabelAplicationVersion = new System.Windows.Forms.ToolStripStatusLabel();
			menuStrip = new System.Windows.Forms.MenuStrip();
			menuFile = new System.Windows.Forms.ToolStripMenuItem();
			menuFileLoad = new System.Windows.Forms.ToolStripMenuItem();
			menuFileSave = new System.Windows.Forms.ToolStripMenuItem();
			menuFileLoadSaveSeperator = new System.Windows.Forms.ToolStripSeparator();
			menuFileEntry = new System.Windows.Forms.ToolStripMenuItem();
			menuFileExport = new System.Windows.Forms.ToolStripMenuItem();
			menuFileSeperator3 = new System.Windows.Forms.ToolStripSeparator();
			menuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
			menuFilePrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			menuFileSeperator1 = new System.Windows.Forms.ToolStripSeparator();
			menuFilePreferences = new System.Windows.Forms.ToolStripMenuItem();
			menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
			menuEdit = new System.Windows.Forms.ToolStripMenuItem();
			menuEditCopy = new System.Windows.Forms.ToolStripMenuItem();
			menuView = new System.Windows.Forms.ToolStripMenuItem();
			menuViewDetails = new System.Windows.Forms.ToolStripMenuItem();
			menuPlugins = new System.Windows.Forms.ToolStripMenuItem();
			menuHelp = new System.Windows.Forms.ToolStripMenuItem();
			menuHelpContents = new System.Windows.Forms.ToolStripMenuItem();
			menuHelpSeperator = new System.Windows.Forms.ToolStripSeparator();
			menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			_buttonPluginLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			_pluginPanel = new System.Windows.Forms.Panel();
			ExportFile = new System.Windows.Forms.SaveFileDialog();
            statusStrip.SuspendLayout();
			menuStrip.SuspendLayout();
			_buttonPluginLayoutPanel.SuspendLayout();
			this.SuspendLayout();
            resources.ApplyResources(BottomToolStripPanel, "BottomToolStripPanel");
			BottomToolStripPanel.Name = "BottomToolStripPanel";
			BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            resources.ApplyResources(TopToolStripPanel, "TopToolStripPanel");
			TopToolStripPanel.Name = "TopToolStripPanel";
			TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			resources.ApplyResources(RightToolStripPanel, "RightToolStripPanel");
			RightToolStripPanel.Name = "RightToolStripPanel";
			RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			resources.ApplyResources(LeftToolStripPanel, "LeftToolStripPanel");
			LeftToolStripPanel.Name = "LeftToolStripPanel";
			LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			resources.ApplyResources(ContentPanel, "ContentPanel");
			statusStrip.BackColor = System.Drawing.SystemColors.Control;
			statusStrip.ImageScalingSize = new System.Drawing.Size(40, 40);
			statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            ToolStripStatusLabelInfoLabel,
            ToolStripStatusLabelScanToolLabel,
            ToolStripStatusLabelVehicleLabel,
            ToolStripProgressBarProgressBar,
            ToolStripStatusLabelSavedVersion,
            ToolStripStatusLabelAplicationVersion});
			resources.ApplyResources(statusStrip, "statusStrip");
			statusStrip.Name = "statusStrip";
			ToolStripStatusLabelInfoLabel.Name = "infoLabel";
			resources.ApplyResources(ToolStripStatusLabelInfoLabel, "infoLabel");
			ToolStripStatusLabelScanToolLabel.Name = "scanToolLabel";
			resources.ApplyResources(ToolStripStatusLabelScanToolLabel, "scanToolLabel");
			ToolStripStatusLabelVehicleLabel.Name = "vehicleLabel";
			resources.ApplyResources(ToolStripStatusLabelVehicleLabel, "vehicleLabel");
			ToolStripProgressBarProgressBar.Name = "progressBar";
			resources.ApplyResources(ToolStripProgressBarProgressBar, "progressBar");
			ToolStripStatusLabelSavedVersion.Name = "savedVersion";
			resources.ApplyResources(ToolStripStatusLabelSavedVersion, "savedVersion");
			ToolStripStatusLabelSavedVersion.Spring = true;
			ToolStripStatusLabelAplicationVersion.Name = "AplicationVersion";
			resources.ApplyResources(ToolStripStatusLabelAplicationVersion, "AplicationVersion");
			menuStrip.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
			menuStrip.ImageScalingSize = new System.Drawing.Size(40, 40);
			menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuFile,
            menuEdit,
            menuView,
            menuPlugins,
            menuHelp});
			resources.ApplyResources(menuStrip, "menuStrip");
			menuStrip.Name = "menuStrip";
			menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuFileLoad,
            menuFileSave,
            menuFileLoadSaveSeperator,
            menuFileEntry,
            menuFileExport,
            menuFileSeperator3,
            menuFilePrint,
            menuFilePrintPreview,
            menuFileSeperator1,
            menuFilePreferences,
            menuFileExit});
			menuFile.Name = "menuFile";
			resources.ApplyResources(menuFile, "menuFile");
			menuFile.Text = Resources.Caption_File;
			menuFile.DropDownClosed += MenuFile_DropDownClosed;
			menuFile.DropDownOpening += MenuFile_DropDownOpening;
			menuFileLoad.Name = "menuFileLoad";
			resources.ApplyResources(menuFileLoad, "menuFileLoad");
			menuFileLoad.Text = Resources.Caption_Load;
			menuFileLoad.Click += MenuFileLoad_Click;
			menuFileSave.Name = "menuFileSave";
			resources.ApplyResources(menuFileSave, "menuFileSave");
			menuFileSave.Text = Resources.Caption_Save2;
			menuFileSave.Click += menuFileSave_Click;
			menuFileLoadSaveSeperator.Name = "menuFileLoadSaveSeparator";
			resources.ApplyResources(menuFileLoadSaveSeperator, "menuFileLoadSaveSeparator");
			menuFileEntry.Name = "menuFileImport";
			resources.ApplyResources(menuFileEntry, "menuFileImport");
			menuFileEntry.Text = Resources.Caption_Import;
			menuFileEntry.Click += MenuFile_Click;
			menuFileExport.Name = "menuFileExport";
			resources.ApplyResources(menuFileExport, "menuFileExport");
			menuFileExport.Text = Resources.Caption_Export;
			menuFileExport.Click += MenuFileExport_Click;
			menuFileSeperator3.Name = "menuImportExportSeparator";
			resources.ApplyResources(menuFileSeperator3, "menuImportExportSeparator");
			menuFilePrint.Name = "menuFilePrint";
			resources.ApplyResources(menuFilePrint, "menuFilePrint");
			menuFilePrint.Text = Resources.Caption_Print;
			menuFilePrint.Click += MenuPrintClick;
			menuFilePrintPreview.Name = "menuFilePrintPreview";
			resources.ApplyResources(menuFilePrintPreview, "menuFilePrintPreview");
			menuFilePrintPreview.Text = Resources.Caption_PrintPreview;
			menuFilePrintPreview.Click += MenuPrintPreviewClick;
			menuFileSeperator1.Name = "menuFilePrintSeparator";
			resources.ApplyResources(menuFileSeperator1, "menuFilePrintSeparator");
			menuFilePreferences.Name = "menuFilePreferences";
			resources.ApplyResources(menuFilePreferences, "menuFilePreferences");
			menuFilePreferences.Text = Resources.Caption_Preferences;
			menuFilePreferences.Click += SetPreferences;
			menuFileExit.Name = "menuFileExit";
			resources.ApplyResources(menuFileExit, "menuFileExit");
			menuFileExit.Text = Resources.Caption_Exit;
			menuFileExit.Click += ButtonClick;
			menuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuEditCopy});
			menuEdit.Name = "menuEdit";
			resources.ApplyResources(menuEdit, "menuEdit");
			menuEdit.Text = Resources.Caption_Edit;
			menuEdit.DropDownOpening += MenuEdit_DropDownOpening;
			resources.ApplyResources(menuEditCopy, "menuEditCopy");
			menuEditCopy.Name = "menuEditCopy";
			menuEditCopy.Text = Resources.Caption_Copy;
			menuEditCopy.Click += CopyClick;
			menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuViewDetails});
			menuView.Name = "menuView";
			resources.ApplyResources(menuView, "menuView");
			menuView.Text = Resources.Caption_View;
			menuViewDetails.Name = "menuViewDetails";
			resources.ApplyResources(menuViewDetails, "menuViewDetails");
			menuViewDetails.Text = Resources.Caption_Details2;
			menuViewDetails.Click += MenuView_Details_Click;
			menuPlugins.Name = "menuPlugins";
			resources.ApplyResources(menuPlugins, "menuPlugins");
			menuPlugins.Text = Resources.Caption_Tests;
			menuPlugins.DropDownClosed += menuPlugins_DropDownClosed;
			menuPlugins.DropDownOpening += menuPlugins_DropDownOpening;
			menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuHelpContents,
            menuHelpSeperator,
            menuHelpAbout});
			menuHelp.Name = "menuHelp";
			resources.ApplyResources(menuHelp, "menuHelp");
			menuHelp.Text = Resources.Caption_Help;
			menuHelpContents.Name = "menuHelpContents";
			resources.ApplyResources(menuHelpContents, "menuHelpContents");
			menuHelpContents.Text = Resources.Caption_Contents;
			menuHelpContents.Click += MenuHelp_Click;
			menuHelpSeperator.Name = "menuHelpAboutSeparator";
			resources.ApplyResources(menuHelpSeperator, "menuHelpAboutSeparator");
			menuHelpAbout.Name = "menuHelpAbout";
			resources.ApplyResources(menuHelpAbout, "menuHelpAbout");
			menuHelpAbout.Text = Resources.Caption_About2;
			menuHelpAbout.Click += MenuHelpAbout_Click;
			resources.ApplyResources(_buttonPluginLayoutPanel, "tableLayoutPanel1");
			_buttonPluginLayoutPanel.Controls.Add(_pluginPanel, 1, 0);
			_buttonPluginLayoutPanel.Name = "tableLayoutPanel1";
			resources.ApplyResources(_pluginPanel, "PluginArea");
			_pluginPanel.Name = "PluginArea";
			_buttonPluginLayoutPanel.SetRowSpan(_pluginPanel, 5);
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(_buttonPluginLayoutPanel);
			this.Controls.Add(menuStrip);
			this.Controls.Add(statusStrip);
			KeyPreview = true;
			MainMenuStrip = menuStrip;
			this.Name = "MainForm";
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			Shown += OnShown;
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
			_buttonPluginLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Waits three seconds, then throws a test exception on the UI thread.
		/// </summary>
		private void ThrowUiExceptionAfterDelay()
		{
			// Debug option run on a pool thread. BeginInvoke throws the exception on the UI thread to
			// exercise UI exception handling (Invoke would hand it back to this pool thread).
			Thread.Sleep(3000);
			// Mono keeps an exception thrown in a BeginInvoke'd call for EndInvoke instead of raising
			// Application.ThreadException, so there the UI thread hands it to that handler itself.
			BeginInvoke((MethodInvoker) (() =>
			{
				// When the filter is false, as it is whenever the Mono.Runtime type is absent, the
				// catch is skipped and the exception leaves the delegate on the UI thread.
				try { throw new Exception("Test Thread Exception"); }
				catch (Exception ex) when (Type.GetType("Mono.Runtime") != null) { Application.OnThreadException(ex); }
			}));
		}
	}
}
