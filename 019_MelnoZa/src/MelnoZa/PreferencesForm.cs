/*
 * Shows a preferences dialog whose tabs hold user details, language and measurement units, and a
 * usage statistics panel with a button that resets do-not-show-again dialogs. Values come from the
 * Preferences store and the ICommonOptions service. The constructor fills every combo before
 * PopulateEditBoxes selects the stored values, and PopulateEditBoxes runs again on Load. Choosing
 * a measurement system records it in preferences and resets the unit combos to that system's
 * defaults. ApplyChanges writes fields to preferences and units to options, notifies
 * NewPreferencesApplied listeners, and last handles a language switch, which may restart the
 * application.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Velbebex;
using Velbebex.Common;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Properties;

namespace MelnoZa
{
	public class PreferencesForm : Form
	{
		/// <summary>
		/// Key-value store that is read when the form opens and written by the measurement system
		/// handler, ApplyChanges and the reset button.
		/// </summary>
		private readonly Preferences preferences;

		private IContainer components;
		private TabControl tabControl;
		private TabPage userDetailsTab;
		private TabPage languageTab;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;
		private GroupBox languageGroupBox;
		private ComboBox languageCombo;
		private Label languageLabel;
		private TableLayoutPanel tableLayoutPanel1;
		private FlowLayoutPanel flowLayoutPanel1;
		private TableLayoutPanel userDetailsLayoutPanel;
		private TextBox textBoxTelephone;
		private GroupBox informationGroupBox;
		private Label labelInfo;
		private TextBox textBoxName;
		private ComboBox comboLogoType;
		private Label addressLabel;
		private TextBox textBoxCompany;
		private Label companyLabel;
		private Label telephoneLabel;
		private Label nameLabel;
		private TextBox textBoxAddress;
		private Label logotypeLabel;
		private TableLayoutPanel tableLayoutPanel3;
		private TableLayoutPanel tableLayoutPanel2;
		private GroupBox unitsGroupBox;
		private ComboBox comboBoxMeasurementSystem;
		private Label measurementSystemLabel;
		private TableLayoutPanel tableLayoutPanel4;
		private Label labelTemperatureUnit;
		private Label labelPressureUnit;
		private Label labelRoadSpeed;
		private ComboBox comboBoxTemperatureUnit;
		private ComboBox comboBoxPressureUnit;
		private ComboBox comboRoadSpeed;
		private TabPage generalTab;
		/// <summary>
		/// Despite its name, a Button on the general tab that is wired to
		/// _resetDontShowAgainDialogsButton_Click and centred by CenterOkImage.
		/// </summary>
		private Button okLinkLabel;
		private Velbebex.Common.Controls.Skinned.Label generalLabel;
		private Velbebex.UsageStats.UsageStatisticsPanel usageStatisticsPanel1;
		private Velbebex.Common.Controls.Skinned.GroupBox groupBox2;

		/// <summary>
		/// Raised once per OK or Apply, after every preference and option has been written and
		/// before any language restart prompt.
		/// </summary>
		public event EventHandler NewPreferencesApplied;

		public PreferencesForm( Preferences preferences )
		{
			InitializeComponent();
			Icon = AppResources.GetIcon( "MainFormIcon" );
			this.preferences = preferences;
			// The designer puts the Browse caption at index 0, so index 1 holds the logo path; it
			// is added on first use and overwritten afterwards. Selecting index 1 fires
			// comboBoxLogotype_SelectedIndexChanged, which returns at once because only index 0
			// opens the file dialog.
			if( comboLogoType.Items.Count == 1 )
				comboLogoType.Items.Add(  this.preferences[ "user.logotype" ] );
			else
				comboLogoType.Items[ 1 ] =  this.preferences[ "user.logotype" ];

			comboLogoType.SelectedIndex = 1;
			SetCaptionText();
			// The unit combos must be filled before PopulateEditBoxes tries to select items in
			// them, and the language list must exist before SetLanguageSetting selects from it.
			AddMeasurementSystemItems();
			AddTemperatureUnits();
			AddPressureUnits();
			AddRoadSpeedUnits();
			PopulateLanguages();
			PopulateEditBoxes();
			// Runs after all content is in place, so the preferred size reflects the filled
			// controls.
			AdjustFormSize();
			usageStatisticsPanel1.SetUsagePanel( MelnozaUsageStats.Instance, Application.ProductName, MelnoZa.Common.Properties.Resources.PrivacyPolicy );
		}

		protected override void OnKeyDown( KeyEventArgs args )
		{
			// KeyPreview is set in InitializeComponent, so F1 reaches the form even when a child
			// control has focus.
			if ( args.KeyCode == Keys.F1 )
			{
				args.Handled = true;
				MelnoZaHelp.ShowHelp( this, "userdetailsdialog.htm" );
			}

			base.OnKeyDown( args );
		}

		#region Private parts

		private void AdjustFormSize()
		{
			// Fits the client area to the outer layout plus the form's padding; for example, a
			// preferred size of 400x300 with 10 pixels of padding on every side gives 420x320.
			Size preferredSize = tableLayoutPanel1.PreferredSize;
			int width = preferredSize.Width + Padding.Horizontal;
			int height = preferredSize.Height + Padding.Vertical;
			ClientSize = new Size( width, height );
		}

		private void AddRoadSpeedUnits()
		{
			comboRoadSpeed.Items.Add( new ListItem<UnitBase>( RoadSpeedUnits.Mph, RoadSpeedUnits.Mph.Symbol ) );
			comboRoadSpeed.Items.Add( new ListItem<UnitBase>( RoadSpeedUnits.Kph, RoadSpeedUnits.Kph.Symbol ) );
		}

		/// <summary>
		/// The pressure units' identities are held in a resource this source does not include; without them the
		/// pressure combo stays empty and disabled, and the rest of the form works.
		/// </summary>
		private void AddPressureUnits()
		{
			try
			{
				comboBoxPressureUnit.Items.Add( new ListItem<UnitBase>( StaticUnits.PressureBar, StaticUnits.PressureBar.Symbol ) );
				comboBoxPressureUnit.Items.Add( new ListItem<UnitBase>( StaticUnits.PressurePsi, StaticUnits.PressurePsi.Symbol ) );
				comboBoxPressureUnit.Items.Add( new ListItem<UnitBase>( StaticUnits.Pressure, StaticUnits.Pressure.Symbol ) );
			}
			catch ( Converters.HiddenValueException exception )
			{
				Tracer.WriteException( TraceLevel.Warning, "Pressure units not available", exception, true );
				// Leaving the combo disabled acts as the flag that PopulateEditBoxes, ApplyChanges
				// and the measurement system handler check before touching pressure units.
				comboBoxPressureUnit.Items.Clear();
				comboBoxPressureUnit.Enabled = false;
			}
		}

		private void AddTemperatureUnits()
		{
			comboBoxTemperatureUnit.Items.Add( new ListItem<UnitBase>( StaticUnits.Temperature, StaticUnits.Temperature.Symbol ) );
			comboBoxTemperatureUnit.Items.Add( new ListItem<UnitBase>( StaticUnits.TemperatureF, StaticUnits.TemperatureF.Symbol ) );
		}

		private void AddMeasurementSystemItems()
		{
			foreach ( MeasurementSystems measurementSystem in Enum.GetValues( typeof( MeasurementSystems ) ) )
			{
				// UserDefined is never offered, and the remaining items appear in enum declaration
				// order.
				if ( measurementSystem == MeasurementSystems.UserDefined ) continue;
				comboBoxMeasurementSystem.Items.Add( new MeasurementSystemItem( measurementSystem ) );
			}
		}

		private void PopulateEditBoxes()
		{
			// A missing key leaves the matching text box as it is.
			if ( preferences.ContainsKey( "user.company" ) )
				textBoxCompany.Text = preferences[ "user.company" ];
			if ( preferences.ContainsKey( "user.name" ) )
				textBoxName.Text = preferences[ "user.name" ];
			if ( preferences.ContainsKey( "user.telephone" ) )
				textBoxTelephone.Text = preferences[ "user.telephone" ];
			if ( preferences.ContainsKey( "user.address" ) )
				textBoxAddress.Text = preferences[ "user.address" ];

			// Running this first lets the measurement system handler set region or system
			// defaults; the saved unit options selected below then override those defaults.
			SetMeasurementSysteActualSetting();

			ICommonOptions resolver = SimpleIoC.Current.Resolve<ICommonOptions>();
			UnitBase defaultUnit = ( (Unit) resolver.Option( "unit.temperature" ).Value ).Base;
			comboBoxTemperatureUnit.SelectedItem = defaultUnit;
			if ( comboBoxPressureUnit.Enabled )
				comboBoxPressureUnit.SelectedItem = ( (Unit) resolver.Option( "unit.pressure" ).Value ).Base;
			comboRoadSpeed.SelectedItem = ( (Unit) resolver.Option( "unit.roadspeed" ).Value ).Base;

			SetLanguageSetting();
		}

		/// <summary>
		/// An unparseable stored value falls back to Default. Selecting the matching item raises
		/// comboBoxMeasurementSystem_SelectedIndexChanged, which writes the value back to
		/// preferences.
		/// </summary>
		private void SetMeasurementSysteActualSetting()
		{
			MeasurementSystems measurementSystem;
			// Example: a stored value of "Foo" fails to parse, so the Default item is selected and
			// the handler writes "Default" back, which lets ApplyChanges parse it later.
			if ( !Enum.TryParse( preferences[ "user.measurementsystem" ], out measurementSystem ) )
			{
				Tracer.WriteLine( TraceLevel.Warning, "Unrecognized measurement system string used", true );
				measurementSystem = MeasurementSystems.Default;
			}
			// The loop does not stop at a match; the last matching item wins.
			for ( int i = 0; i < comboBoxMeasurementSystem.Items.Count; ++i )
				if ( ( (MeasurementSystemItem) comboBoxMeasurementSystem.Items[ i ] ).Value == measurementSystem )
					comboBoxMeasurementSystem.SelectedIndex = i;
		}

		private void SetLanguageSetting()
		{
			CultureInfo selectedCultureUi = Thread.CurrentThread.CurrentUICulture;
			// The display name is the same string that PopulateLanguages lists and
			// ApplyLanguageChange uses as a key.
			string selectedDisplayName = LanguageAndCulture.GetDisplayNameForLanguageAndCulture( selectedCultureUi );
			languageCombo.SelectedItem = selectedDisplayName;
		}

		private void PopulateLanguages()
		{
			// Clearing first keeps repeated calls from duplicating entries.
			languageCombo.Items.Clear();
			// Language display names are sorted without regard to case and boxed as objects for
			// AddRange.
			var items = LanguageAndCulture.Languages.Keys.OrderBy( x => x.ToUpperInvariant() ).Select( x => (object) x ).ToArray();

			languageCombo.Items.AddRange( items );
		}

		private void PreferencesForm_Load( object sender, EventArgs e )
		{
			PopulateEditBoxes();
			CenterOkImage();

			if ( tabControl.SelectedIndex == 0 )
				textBoxCompany.Focus();
		}

		private void CenterOkImage()
		{
			// Example: a parent 300 pixels wide and a button 100 pixels wide give Left = 100.
			var okButtonLeft = ( okLinkLabel.Parent.ClientSize.Width - okLinkLabel.Width ) / 2;
			okLinkLabel.Left = okButtonLeft;
		}

		private void SetCaptionText()
		{
			labelInfo.Text = string.Format( Resources.PreferencesForm_UserDetail, Application.ProductName);
		}

		private void comboBoxLogotype_SelectedIndexChanged( object sender, EventArgs e )
		{
			// Index 0 is the Browse entry. Any other selection, including the handler's own change
			// to index 1, returns here.
			if ( comboLogoType.SelectedIndex != 0 )
				return;
			var dialog = new OpenFileDialog();
			if ( dialog.ShowDialog( this ) == DialogResult.OK )
			{
				if ( comboLogoType.Items.Count == 1 )
					comboLogoType.Items.Add( dialog.FileName );
				else
					comboLogoType.Items[ 1 ] = dialog.FileName;
			}
			else
			{
				// On cancel, an empty entry is still created at index 1 so that the selection
				// below has a target.
				if ( comboLogoType.Items.Count == 1 )
					comboLogoType.Items.Add( string.Empty );
			}

			comboLogoType.SelectedIndex = 1;
		}

		private void comboBoxLogotype_TextUpdate( object sender, EventArgs e )
		{
			// Replacing the item and reselecting it moves the caret, so its position is saved here
			// and restored at the end.
			var cursor = comboLogoType.SelectionStart;
			if ( comboLogoType.Items.Count == 1 )
				comboLogoType.Items.Add( comboLogoType.Text );
			else
				comboLogoType.Items[ 1 ] = comboLogoType.Text;

			comboLogoType.SelectedIndex = 1;
			comboLogoType.SelectionStart = cursor;
		}

		private void okButton_Click( object sender, EventArgs e )
		{
			ApplyChanges();
		}

		private void applyButton_Click( object sender, EventArgs e )
		{
			ApplyChanges();
		}

		private void ApplyChanges()
		{
			// All five user fields are written even when they are empty.
			preferences[ "user.company" ] = textBoxCompany.Text;
			preferences[ "user.name" ] = textBoxName.Text;
			preferences[ "user.telephone" ] = textBoxTelephone.Text;
			preferences[ "user.address" ] = textBoxAddress.Text;
			preferences[ "user.logotype" ] = comboLogoType.Text;

			ICommonOptions resolver = SimpleIoC.Current.Resolve<ICommonOptions>();
			// Relies on the measurement system handler having already stored a valid name in
			// preferences.
			resolver.Option( "program.measurementsystem" ).Value = Enum.Parse( typeof( MeasurementSystems ), preferences[ "user.measurementsystem" ] );

			var temperatureUnit = ( (ListItem<UnitBase>) comboBoxTemperatureUnit.SelectedItem ).Value;
			resolver.Option( "unit.temperature" ).Value = temperatureUnit;
			if ( comboBoxPressureUnit.Enabled )
				resolver.Option( "unit.pressure" ).Value = ( (ListItem<UnitBase>) comboBoxPressureUnit.SelectedItem ).Value;
			resolver.Option( "unit.roadspeed" ).Value = ( (ListItem<UnitBase>) comboRoadSpeed.SelectedItem ).Value;

			usageStatisticsPanel1.SaveChanges();

			// Listeners are notified before the language step, because that step may restart the
			// application.
			OnNewPreferencesApplied( EventArgs.Empty );

			ApplyLanguageChange();
		}

		private void ApplyLanguageChange()
		{
			// Get the current language from the thread
			CultureInfo languageBefore = Thread.CurrentThread.CurrentUICulture;

			string toApply = (string) languageCombo.SelectedItem;
			string languageBeforeDisplayName = LanguageAndCulture.GetDisplayNameForLanguageAndCulture( languageBefore );
			// Display names are compared, so an unchanged selection skips the prompt entirely.
			if ( toApply == languageBeforeDisplayName )
				return;

			// Set the user selected culture to the thread then ask the user to restart
			var cultureToApply = new CultureInfo( LanguageAndCulture.Languages[ toApply ] );
			// Switching the thread culture first makes the resource strings for the prompt load in
			// the newly chosen language.
			Thread.CurrentThread.CurrentUICulture = cultureToApply;

			DialogResult result = MessageBox.Show(
				Resources.Message_RestartNow,
				Resources.Caption_RestartMessage,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation );

			if ( result == DialogResult.Yes )
			{
				// The chosen culture is handed to the main form before Application.Restart is
				// called.
				Program.MainForm.LanguagePreference = cultureToApply;
				Application.Restart();
			}

			// Switch back to the language the application is actually using
			Thread.CurrentThread.CurrentUICulture = languageBefore;
		}

		/// <summary>
		/// Selecting a system overwrites the three unit combos with that system's defaults. Default
		/// is stored as Default, but the units follow the current region: metric regions get Metric
		/// units, all others get Imperial units.
		/// </summary>
		private void comboBoxMeasurementSystem_SelectedIndexChanged( object sender, EventArgs e )
		{
			Tracer.WriteLine( TraceLevel.Info, "PreferencesForm.comboBoxMeasurementSystem_SelectedIndexChanged()", true );
			MeasurementSystems selectedMeasurementSystem = ( (MeasurementSystemItem) comboBoxMeasurementSystem.SelectedItem ).Value;
			preferences[ "user.measurementsystem" ] = selectedMeasurementSystem.ToString();
			Tracer.WriteLine( TraceLevel.Info, string.Format( "Measurement system changed to {0}", selectedMeasurementSystem ), true );

			// Example: in a region where IsMetric is true, Default becomes Metric, so the combos
			// select Celsius-style Temperature, PressureBar and Kph.
			if ( selectedMeasurementSystem == MeasurementSystems.Default )
			{
				selectedMeasurementSystem = RegionInfo.CurrentRegion.IsMetric ? MeasurementSystems.Metric : MeasurementSystems.Imperial;
				Tracer.WriteLine( TraceLevel.Info, string.Format( "System default is {0}", selectedMeasurementSystem ), true );
			}

			//Determine unit settings.
			switch ( selectedMeasurementSystem )
			{
				case MeasurementSystems.Metric:
						comboBoxTemperatureUnit.SelectedItem = StaticUnits.Temperature;
						if ( comboBoxPressureUnit.Enabled )
							comboBoxPressureUnit.SelectedItem = StaticUnits.PressureBar;
						comboRoadSpeed.SelectedItem = RoadSpeedUnits.Kph;
					break;

				case MeasurementSystems.Imperial:
						comboBoxTemperatureUnit.SelectedItem = StaticUnits.TemperatureF;
						if ( comboBoxPressureUnit.Enabled )
							comboBoxPressureUnit.SelectedItem = StaticUnits.PressurePsi;
						comboRoadSpeed.SelectedItem = RoadSpeedUnits.Mph;
					break;
			}

			Tracer.WriteLine( TraceLevel.Info, string.Format( "Temperature unit is {0}", comboBoxTemperatureUnit.SelectedItem ), true );
			Tracer.WriteLine( TraceLevel.Info, string.Format( "Pressure unit is {0}", comboBoxPressureUnit.SelectedItem ), true );
			Tracer.WriteLine( TraceLevel.Info, string.Format( "Road speed unit is {0}", comboRoadSpeed.SelectedItem ), true );
		}

		private void _resetDontShowAgainDialogsButton_Click( object sender, EventArgs e )
		{
			preferences.ResetDoNotShowAgainDialogs();
		}

		private void generalTab_Click( object sender, EventArgs e )
		{
		}

		protected virtual void OnNewPreferencesApplied( EventArgs e )
		{
			// With no subscribers the event is simply not raised.
			if ( NewPreferencesApplied != null )
				NewPreferencesApplied( this, e );
		}

		#endregion

		#region Designer

		protected override void Dispose( bool disposing )
		{
			// components is only disposed when disposing is true and it has been created.
			if ( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the three tabs, their controls and the OK, Cancel and Apply buttons. Layout is
		/// suspended while properties and resources are applied, then resumed at the end. The event
		/// handlers for the form, its combos and its buttons are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( PreferencesForm ) );
			tabControl = new TabControl();
			userDetailsTab = new TabPage();
			userDetailsLayoutPanel = new TableLayoutPanel();
			textBoxTelephone = new TextBox();
			informationGroupBox = new GroupBox();
			labelInfo = new Label();
			textBoxName = new TextBox();
			comboLogoType = new ComboBox();
			addressLabel = new Label();
			textBoxCompany = new TextBox();
			companyLabel = new Label();
			telephoneLabel = new Label();
			nameLabel = new Label();
			textBoxAddress = new TextBox();
			logotypeLabel = new Label();
			languageTab = new TabPage();
			tableLayoutPanel3 = new TableLayoutPanel();
			languageGroupBox = new GroupBox();
			tableLayoutPanel2 = new TableLayoutPanel();
			languageCombo = new ComboBox();
			languageLabel = new Label();
			unitsGroupBox = new GroupBox();
			tableLayoutPanel4 = new TableLayoutPanel();
			measurementSystemLabel = new Label();
			comboBoxMeasurementSystem = new ComboBox();
			labelTemperatureUnit = new Label();
			labelPressureUnit = new Label();
			comboBoxTemperatureUnit = new ComboBox();
			comboBoxPressureUnit = new ComboBox();
			comboRoadSpeed = new ComboBox();
			labelRoadSpeed = new Label();
			generalTab = new TabPage();
			groupBox2 = new Velbebex.Common.Controls.Skinned.GroupBox();
			usageStatisticsPanel1 = new Velbebex.UsageStats.UsageStatisticsPanel();
			generalLabel = new Velbebex.Common.Controls.Skinned.Label();
			okLinkLabel = new Button();
			okButton = new Button();
			cancelButton = new Button();
			applyButton = new Button();
			tableLayoutPanel1 = new TableLayoutPanel();
			flowLayoutPanel1 = new FlowLayoutPanel();
			tabControl.SuspendLayout();
			userDetailsTab.SuspendLayout();
			userDetailsLayoutPanel.SuspendLayout();
			informationGroupBox.SuspendLayout();
			languageTab.SuspendLayout();
			tableLayoutPanel3.SuspendLayout();
			languageGroupBox.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			unitsGroupBox.SuspendLayout();
			tableLayoutPanel4.SuspendLayout();
			generalTab.SuspendLayout();
			groupBox2.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			flowLayoutPanel1.SuspendLayout();
			SuspendLayout();
			//
			// tabControl
			//
			tabControl.Controls.Add( userDetailsTab );
			tabControl.Controls.Add( languageTab );
			tabControl.Controls.Add( generalTab );
			resources.ApplyResources( tabControl, "_preferencesTabControl" );
			tabControl.Name = "_preferencesTabControl";
			tabControl.SelectedIndex = 0;
			//
			// userDetailsTab
			//
			userDetailsTab.Controls.Add( userDetailsLayoutPanel );
			resources.ApplyResources( userDetailsTab, "_userDetailsTab" );
			userDetailsTab.Name = "_userDetailsTab";
			userDetailsTab.Text = Resources.Caption_UserDetails;
			userDetailsTab.UseVisualStyleBackColor = true;
			//
			// userDetailsLayoutPanel
			//
			resources.ApplyResources( userDetailsLayoutPanel, "_tableLayoutPanel2" );
			userDetailsLayoutPanel.Controls.Add( textBoxTelephone, 2, 2 );
			userDetailsLayoutPanel.Controls.Add( informationGroupBox, 0, 0 );
			userDetailsLayoutPanel.Controls.Add( textBoxName, 2, 1 );
			userDetailsLayoutPanel.Controls.Add( comboLogoType, 2, 4 );
			userDetailsLayoutPanel.Controls.Add( addressLabel, 1, 3 );
			userDetailsLayoutPanel.Controls.Add( textBoxCompany, 2, 0 );
			userDetailsLayoutPanel.Controls.Add( companyLabel, 1, 0 );
			userDetailsLayoutPanel.Controls.Add( telephoneLabel, 1, 2 );
			userDetailsLayoutPanel.Controls.Add( nameLabel, 1, 1 );
			userDetailsLayoutPanel.Controls.Add( textBoxAddress, 2, 3 );
			userDetailsLayoutPanel.Controls.Add( logotypeLabel, 1, 4 );
			userDetailsLayoutPanel.Name = "_tableLayoutPanel2";
			//
			// textBoxTelephone
			//
			resources.ApplyResources( textBoxTelephone, "_textBoxTelephone" );
			textBoxTelephone.Name = "_textBoxTelephone";
			//
			// informationGroupBox
			//
			informationGroupBox.Controls.Add( labelInfo );
			resources.ApplyResources( informationGroupBox, "_grpBxInformation" );
			informationGroupBox.Name = "_grpBxInformation";
			userDetailsLayoutPanel.SetRowSpan( informationGroupBox, 6 );
			informationGroupBox.TabStop = false;
			//
			// labelInfo
			//
			labelInfo.BackColor = Color.Transparent;
			resources.ApplyResources( labelInfo, "_labelInfo" );
			labelInfo.ForeColor = SystemColors.WindowText;
			labelInfo.Name = "_labelInfo";
			//
			// textBoxName
			//
			resources.ApplyResources( textBoxName, "_textBoxName" );
			textBoxName.Name = "_textBoxName";
			//
			// comboLogoType
			//
			comboLogoType.FormattingEnabled = true;
			comboLogoType.Items.AddRange( new object[] { Resources.Caption_Browse } );
			resources.ApplyResources( comboLogoType, "_comboBoxLogotype" );
			comboLogoType.Name = "_comboBoxLogotype";
			comboLogoType.SelectedIndexChanged += comboBoxLogotype_SelectedIndexChanged;
			comboLogoType.TextUpdate += comboBoxLogotype_TextUpdate;
			//
			// addressLabel
			//
			resources.ApplyResources( addressLabel, "_label2" );
			addressLabel.Name = "_label2";
			//
			// textBoxCompany
			//
			resources.ApplyResources( textBoxCompany, "_textBoxCompany" );
			textBoxCompany.Name = "_textBoxCompany";
			//
			// companyLabel
			//
			resources.ApplyResources( companyLabel, "_label1" );
			companyLabel.Name = "_label1";
			//
			// telephoneLabel
			//
			resources.ApplyResources( telephoneLabel, "_label3" );
			telephoneLabel.Name = "_label3";
			//
			// nameLabel
			//
			resources.ApplyResources( nameLabel, "_label4" );
			nameLabel.Name = "_label4";
			//
			// textBoxAddress
			//
			textBoxAddress.AcceptsReturn = true;
			resources.ApplyResources( textBoxAddress, "_textBoxAddress" );
			textBoxAddress.Name = "_textBoxAddress";
			//
			// logotypeLabel
			//
			resources.ApplyResources( logotypeLabel, "_label5" );
			logotypeLabel.Name = "_label5";
			//
			// languageTab
			//
			languageTab.Controls.Add( tableLayoutPanel3 );
			resources.ApplyResources( languageTab, "_languageTab" );
			languageTab.Name = "_languageTab";
			languageTab.UseVisualStyleBackColor = true;
			//
			// tableLayoutPanel3
			//
			resources.ApplyResources( tableLayoutPanel3, "tableLayoutPanel3" );
			tableLayoutPanel3.Controls.Add( languageGroupBox, 0, 1 );
			tableLayoutPanel3.Controls.Add( unitsGroupBox, 0, 0 );
			tableLayoutPanel3.Name = "tableLayoutPanel3";
			//
			// languageGroupBox
			//
			resources.ApplyResources( languageGroupBox, "_languagegroupBox" );
			languageGroupBox.Controls.Add( tableLayoutPanel2 );
			languageGroupBox.Name = "_languagegroupBox";
			languageGroupBox.TabStop = false;
			//
			// tableLayoutPanel2
			//
			resources.ApplyResources( tableLayoutPanel2, "tableLayoutPanel2" );
			tableLayoutPanel2.Controls.Add( languageCombo, 1, 0 );
			tableLayoutPanel2.Controls.Add( languageLabel, 0, 0 );
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			//
			// languageCombo
			//
			languageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			languageCombo.FormattingEnabled = true;
			resources.ApplyResources( languageCombo, "_languageCombo" );
			languageCombo.Name = "_languageCombo";
			//
			// languageLabel
			//
			resources.ApplyResources( languageLabel, "_languageLabel" );
			languageLabel.Name = "_languageLabel";
			//
			// unitsGroupBox
			//
			unitsGroupBox.Controls.Add( tableLayoutPanel4 );
			resources.ApplyResources( unitsGroupBox, "groupBox1" );
			unitsGroupBox.Name = "groupBox1";
			unitsGroupBox.TabStop = false;
			//
			// tableLayoutPanel4
			//
			resources.ApplyResources( tableLayoutPanel4, "tableLayoutPanel4" );
			tableLayoutPanel4.Controls.Add( measurementSystemLabel, 0, 0 );
			tableLayoutPanel4.Controls.Add( comboBoxMeasurementSystem, 2, 0 );
			tableLayoutPanel4.Controls.Add( labelTemperatureUnit, 1, 1 );
			tableLayoutPanel4.Controls.Add( labelPressureUnit, 1, 2 );
			tableLayoutPanel4.Controls.Add( comboBoxTemperatureUnit, 2, 1 );
			tableLayoutPanel4.Controls.Add( comboBoxPressureUnit, 2, 2 );
			tableLayoutPanel4.Controls.Add( comboRoadSpeed, 2, 3 );
			tableLayoutPanel4.Controls.Add( labelRoadSpeed, 1, 3 );
			tableLayoutPanel4.Name = "tableLayoutPanel4";
			//
			// measurementSystemLabel
			//
			resources.ApplyResources( measurementSystemLabel, "label1" );
			tableLayoutPanel4.SetColumnSpan( measurementSystemLabel, 2 );
			measurementSystemLabel.Name = "label1";
			//
			// comboBoxMeasurementSystem
			//
			comboBoxMeasurementSystem.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxMeasurementSystem.FormattingEnabled = true;
			resources.ApplyResources( comboBoxMeasurementSystem, "comboBoxMeasurementSystem" );
			comboBoxMeasurementSystem.Name = "comboBoxMeasurementSystem";
			comboBoxMeasurementSystem.SelectedIndexChanged += comboBoxMeasurementSystem_SelectedIndexChanged;
			//
			// labelTemperatureUnit
			//
			resources.ApplyResources( labelTemperatureUnit, "labelTemperatureUnit" );
			labelTemperatureUnit.Name = "labelTemperatureUnit";
			//
			// labelPressureUnit
			//
			resources.ApplyResources( labelPressureUnit, "labelPressureUnit" );
			labelPressureUnit.Name = "labelPressureUnit";
			//
			// comboBoxTemperatureUnit
			//
			comboBoxTemperatureUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxTemperatureUnit.FormattingEnabled = true;
			resources.ApplyResources( comboBoxTemperatureUnit, "comboBoxTemperatureUnit" );
			comboBoxTemperatureUnit.Name = "comboBoxTemperatureUnit";
			//
			// comboBoxPressureUnit
			//
			comboBoxPressureUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxPressureUnit.FormattingEnabled = true;
			resources.ApplyResources( comboBoxPressureUnit, "comboBoxPressureUnit" );
			comboBoxPressureUnit.Name = "comboBoxPressureUnit";
			//
			// comboRoadSpeed
			//
			comboRoadSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
			comboRoadSpeed.FormattingEnabled = true;
			resources.ApplyResources( comboRoadSpeed, "_comboRoadSpeed" );
			comboRoadSpeed.Name = "_comboRoadSpeed";
			//
			// labelRoadSpeed
			//
			resources.ApplyResources( labelRoadSpeed, "_labelRoadSpeed" );
			labelRoadSpeed.Name = "_labelRoadSpeed";
			//
			// generalTab
			//
			generalTab.Controls.Add( groupBox2 );
			generalTab.Controls.Add( generalLabel );
			generalTab.Controls.Add( okLinkLabel );
			resources.ApplyResources( generalTab, "_generalTab" );
			generalTab.Name = "_generalTab";
			generalTab.UseVisualStyleBackColor = true;
			generalTab.Click += generalTab_Click;
			//
			// groupBox2
			//
			resources.ApplyResources( groupBox2, "groupBox2" );
			groupBox2.Controls.Add( usageStatisticsPanel1 );
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			//
			// usageStatisticsPanel1
			//
			resources.ApplyResources( usageStatisticsPanel1, "usageStatisticsPanel1" );
			usageStatisticsPanel1.BackColor = Color.Transparent;
			usageStatisticsPanel1.Name = "usageStatisticsPanel1";
			//
			// generalLabel
			//
			generalLabel.BackColor = Color.White;
			resources.ApplyResources( generalLabel, "label2" );
			generalLabel.Name = "label2";
			//
			// okLinkLabel
			//
			resources.ApplyResources( okLinkLabel, "_resetDontShowAgainDialogsButton" );
			okLinkLabel.Name = "_resetDontShowAgainDialogsButton";
			okLinkLabel.UseVisualStyleBackColor = true;
			okLinkLabel.Click += _resetDontShowAgainDialogsButton_Click;
			//
			// okButton
			//
			okButton.DialogResult = DialogResult.OK;
			resources.ApplyResources( okButton, "_okButton" );
			okButton.Name = "_okButton";
			okButton.Text = Resources.Caption_Ok;
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += okButton_Click;
			//
			// cancelButton
			//
			cancelButton.DialogResult = DialogResult.Cancel;
			resources.ApplyResources( cancelButton, "_cancelButton" );
			cancelButton.Name = "_cancelButton";
			cancelButton.Text = Resources.Caption_Cancel;
			cancelButton.UseVisualStyleBackColor = true;
			//
			// applyButton
			//
			resources.ApplyResources( applyButton, "_applyButton" );
			applyButton.Name = "_applyButton";
			applyButton.Text = Resources.Caption_Apply;
			applyButton.UseVisualStyleBackColor = true;
			applyButton.Click += applyButton_Click;
			//
			// tableLayoutPanel1
			//
			resources.ApplyResources( tableLayoutPanel1, "tableLayoutPanel1" );
			tableLayoutPanel1.Controls.Add( flowLayoutPanel1, 0, 1 );
			tableLayoutPanel1.Controls.Add( tabControl, 0, 0 );
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			//
			// flowLayoutPanel1
			//
			resources.ApplyResources( flowLayoutPanel1, "flowLayoutPanel1" );
			flowLayoutPanel1.Controls.Add( cancelButton );
			flowLayoutPanel1.Controls.Add( applyButton );
			flowLayoutPanel1.Controls.Add( okButton );
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			//
			// PreferencesForm
			//
			AcceptButton = okButton;
			resources.ApplyResources( this, "$this" );
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add( tableLayoutPanel1 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PreferencesForm";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			Load += PreferencesForm_Load;
			tabControl.ResumeLayout( false );
			userDetailsTab.ResumeLayout( false );
			userDetailsTab.PerformLayout();
			userDetailsLayoutPanel.ResumeLayout( false );
			userDetailsLayoutPanel.PerformLayout();
			informationGroupBox.ResumeLayout( false );
			languageTab.ResumeLayout( false );
			tableLayoutPanel3.ResumeLayout( false );
			tableLayoutPanel3.PerformLayout();
			languageGroupBox.ResumeLayout( false );
			languageGroupBox.PerformLayout();
			tableLayoutPanel2.ResumeLayout( false );
			tableLayoutPanel2.PerformLayout();
			unitsGroupBox.ResumeLayout( false );
			tableLayoutPanel4.ResumeLayout( false );
			tableLayoutPanel4.PerformLayout();
			generalTab.ResumeLayout( false );
			generalTab.PerformLayout();
			groupBox2.ResumeLayout( false );
			groupBox2.PerformLayout();
			tableLayoutPanel1.ResumeLayout( false );
			tableLayoutPanel1.PerformLayout();
			flowLayoutPanel1.ResumeLayout( false );
			ResumeLayout( false );
		}

		#endregion
	}
}
