/*
 * A Windows Forms user control for one measurement box's settings: interface, sensor, voltage
 * range, enabled axes, sensor orientation and free-text notes. The owner fills the combo boxes
 * with SetAvailableSensorsAndInterfaces and SetAvailableRanges. It then sets the Interface, Sensor
 * and VoltageRange properties, which select the matching list items and refresh the layout. User
 * edits are reported through the callbacks given to the public constructor, each tagged with
 * BoxIndex. Notes and orientation live in _notes and _sensorOrientation and are copied onto every
 * sensor item, and an owner-drawn tooltip shows the full notes while the mouse is over the notes
 * label.
 */
namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;

	using MelnoZa.Common;
	using MelnoZa.Common.Controls;
	using MelnoZa.Common.Interfaces;
	using MelnoZa.Common.Properties;

	using NoiseVibrationHarshness.VibrationSettings;
	using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
	using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
	using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

	using Velbebex.Common.Controls;
	using Velbebex.Common.Controls.ToolWindow;

	using BrivaVik.Ranges;

	public class NVHBox:UserControl
	{
		/// <summary>
		/// Pixel width above which the notes tooltip stops being a single line and becomes a fixed
		/// 204 by 204 wrapping box.
		/// </summary>
		private const int MaxToolTipWidth = 204;
		private const int MaxToolTipHeight = 204;

		/// <summary>
		/// Callbacks that report user edits; each receives the new value plus BoxIndex so the owner
		/// knows which box changed.
		/// </summary>
		private readonly Action<Interface, int> _interfaceSelectedIndexChanged;
		private readonly Action<SensorInput, int> _sensorSelectedIndexChanged;
		private readonly Action<IVoltageRange, int> _voltageRangeSelectedIndexChanged;
		private readonly Action<string, int> _sensorNotesChanged;
		private readonly Action<SensorOrientation, int> _sensorOrientationChanged;

		/// <summary>
		/// Written by the tooltip Popup handler and read by its Draw handler, so sizing and drawing
		/// agree on wrap versus no-wrap.
		/// </summary>
		private bool _notesFitOnOneLine;
		/// <summary>
		/// Keeps the tooltip from being shown again on every mouse move while the pointer stays
		/// inside the notes label.
		/// </summary>
		private bool _notesToolTipShown;
		private ToolTip _notesToolTip;
		/// <summary>
		/// Not readonly because UpdateAxisCheckBoxes nulls it briefly to silence programmatic
		/// checkbox changes.
		/// </summary>
		private Action<Axis, bool, int> _axisChangedHandler;

		private NVHBox()
		{
			InitializeComponent();

			// Setting minimum and maximum to the same size pins the notes label ten pixels wider
			// than designed, so the layout panels cannot resize it.
			txtNotes.MaximumSize = txtNotes.MinimumSize = new Size(txtNotes.Width + 10, txtNotes.Height);

			txtNotes.Paint += OnNotesPaint;

			// Axis labels come from entries 0, 1 and 2 of ThreeAxisNoMathsResult, in X, Y, Z
			// order.
			_descriptionLabel1.Text = NvhChannelConfigurationBehaviour.ThreeAxisNoMathsResult[0];
			lblYAxis.Text = NvhChannelConfigurationBehaviour.ThreeAxisNoMathsResult[1];
			lblZAxis.Text = NvhChannelConfigurationBehaviour.ThreeAxisNoMathsResult[2];
		}

		/// <summary>
		/// Chains to the private constructor so the controls exist before callbacks are stored.
		/// ThreeChannelBehaviour stays the Z-axis behaviour until SetIsLessThan3Channels replaces
		/// it.
		/// </summary>
		public NVHBox( Action<Axis, bool, int> axisChangedHandler, Action<Interface, int> interfaceSelectedIndexChanged, Action<SensorInput, int> sensorSelectedIndexChanged, Action<IVoltageRange, int> voltageRangeSelectedIndexChanged, Action<string, int> sensorNotesChanged, Action<SensorOrientation, int> sensorOrientationChanged):this()
		{
			_axisChangedHandler = axisChangedHandler;
			_interfaceSelectedIndexChanged = interfaceSelectedIndexChanged;
			_sensorSelectedIndexChanged = sensorSelectedIndexChanged;
			_voltageRangeSelectedIndexChanged = voltageRangeSelectedIndexChanged;
			_sensorNotesChanged = sensorNotesChanged;
			_sensorOrientationChanged = sensorOrientationChanged;
			LessThan3ChannelBehaviour = new ThreeChannelBehaviour();

			InitialiseNotesToolTip();
		}

		public Interface Interface
		{
			get
			{
				return _cbxInterfaces.SelectedItem as Interface;
			}
			set
			{
				// Single is used as DataSource contains references to copies, not references to original values.
				var selected = _cbxInterfaces.Items.Cast<Interface>().Single(item => item.Name == value.Name);
				// Single throws if no list item, or more than one, has value.Name. The saved Axes
				// are then copied onto the list item, because UpdateAxisCheckBoxes reads the axes
				// from the selected item.
				var index = _cbxInterfaces.Items.IndexOf(selected);

				// update actually saved value
				selected.Axes = value.Axes;

				// Assigning SelectedIndex in code does not raise SelectionChangeCommitted, so no
				// interface callback fires from this setter.
				_cbxInterfaces.SelectedIndex = index;

				// UpdateLayout reads both Interface and Sensor, so a sensor must already be
				// selected when this runs.
				UpdateLayout();
			}
		}

		private SensorOrientationItem _sensorOrientation = SensorOrientationItem.CreateItem( SensorOrientation.Unspecified );

		private string _notes = string.Empty;

		public SensorInput Sensor
		{
			get
			{
				return _cbxSensors.SelectedItem as SensorInput;
			}
			set
			{
				// Single is used as DataSource contains references to copies, not references to original values.
				var selected = _cbxSensors.Items.Cast<SensorInput>().Single(item => item.Name == value.Name);
				// Matched by Name like the interface setter, and Single throws on zero or
				// duplicate matches.
				var index = _cbxSensors.Items.IndexOf(selected);

				_cbxSensors.SelectedIndex = index;

				// Notes and orientation are taken from the incoming value and pushed onto every
				// sensor item, so a later sensor change keeps them.
				_notes = value.Notes;
				_sensorOrientation = SensorOrientationItem.CreateItem(value.SensorOrientation);
				ApplyNotesAndOrientationToSensors();

				UpdateLayout();
			}
		}

		public IVoltageRange VoltageRange
		{
			get
			{
				return _cbxLocation.SelectedItem as IVoltageRange;
			}
			set
			{
				// Single is used as DataSource contains references to copies, not references to original values.
				var selected = _cbxLocation.Items.Cast<IVoltageRange>().Single(item => item.Index == value.Index);
				// Ranges are matched by Index rather than by name.
				var index = _cbxLocation.Items.IndexOf(selected);

				_cbxLocation.SelectedIndex = index;

				UpdateSignalQualityRange(selected.Range);
			}
		}

		public void SetAvailableSensorsAndInterfaces( List<Interface> interfaces, List<SensorInput> sensors)
		{
			_cbxInterfaces.DataSource = interfaces;
			_cbxInterfaces.DisplayMember = "DisplayName";
			
			_cbxSensors.DataSource = sensors;
			_cbxSensors.DisplayMember="Name";
		}

		public void SetAvailableRanges( VoltageRangeCollection availableRanges)
		{
			_cbxLocation.DataSource = availableRanges.VoltageRanges;
			_cbxLocation.DisplayMember="Text";
		}

		/// <summary>
		/// Picks the channel letter A to D in UpdateLayout; a value outside 0 to 3 throws there
		/// when the box is not in three-axis layout.
		/// </summary>
		public int ChannelIndex { get; set; }

		public int BoxIndex { get; set; }

		private bool _isLessThan3Channels;

		public bool IsLessThan3Channels
		{
			get
			{
				return _isLessThan3Channels;
			}
			// Assigning runs the whole Z-axis refresh in OnIsLessThan3ChannelsChanged.
			private set
			{
				_isLessThan3Channels = value;
				OnIsLessThan3ChannelsChanged();
			}
		}

		public NvhBoxMode NvhMode { get; set; }

		private ILessThan3ChannelBehaviour LessThan3ChannelBehaviour { get; set; }

		public void SetIsLessThan3Channels( bool isLessThan3Channels, ILessThan3ChannelBehaviour lessThan3ChannelBehaviour)
		{
			// The behaviour is set first because the IsLessThan3Channels setter runs
			// ValidateZAxis, which reads it.
			LessThan3ChannelBehaviour = lessThan3ChannelBehaviour;
			IsLessThan3Channels = isLessThan3Channels;
		}

		public void ResetHistory()
		{
			_signalQualityVibration.ResetHistory();
		}

		public void SetVibrationSignalQuality( double maxAmplitude)
		{
			_signalQualityVibration.Value = maxAmplitude;
		}

		/// <summary>
		/// For example, a measured width of 150 returns true and 250 returns false.
		/// </summary>
		private static bool FitsOnOneLine( int width)
		{
			return width <= MaxToolTipWidth;
		}

		private void OnNotesPaint( object sender, PaintEventArgs e)
		{
			// Sets the Label's non-public showToolTip field to false on each paint, so the
			// auto-ellipsis label's own tooltip for truncated text stays off and only the
			// owner-drawn one appears. If the field is not found, the null-conditional skips the
			// call.
			typeof( Label).GetField( "showToolTip", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue( txtNotes, false);
		}

		private void InitialiseNotesToolTip()
		{
			_notesToolTip = new ToolTip();
			_notesToolTip.Popup += OnNotesToolTipPopup;
			_notesToolTip.Draw += OnNotesToolTipDraw;
			_notesToolTip.IsBalloon = false;
			// With OwnerDraw on, Popup decides the size and Draw paints the text.
			_notesToolTip.OwnerDraw = true;

			// Parent is only known once the control loads, so hooking the parent's mouse moves
			// waits for Load.
			Load += OnBoxLoad;
		}

		private void OnBoxLoad( object sender, EventArgs e)
		{
			// Removing before adding prevents a second subscription if Load is raised again.
			Parent.MouseMove -= OnParentMouseMove;
			Parent.MouseMove += OnParentMouseMove;
		}

		private void UpdateNotesToolTip( object sender, MouseEventArgs e)
		{
			if( ParentForm == null)
			{
				return;
			}

			// The mouse point is relative to the sender, so it goes through screen coordinates
			// into the notes label's client space for the hit test.
			var screenLocation = ((Control) sender).PointToScreen( e.Location);
			var notesLocation = txtNotes.PointToClient( screenLocation);
			// The tooltip is anchored 20 pixels right of and below the notes label's bottom-right
			// corner.
			var toolTipLocation = txtNotes.PointToScreen( new Point( txtNotes.DisplayRectangle.Right + 20, txtNotes.DisplayRectangle.Bottom + 20));

			if( txtNotes.ClientRectangle.Contains( notesLocation) && !_notesToolTipShown)
			{
				// The tooltip is shown against the parent form, so the anchor is converted to that
				// form's client coordinates.
				_notesToolTip.Show( txtNotes.Text, ParentForm, ParentForm.PointToClient( toolTipLocation));
				_notesToolTipShown = true;
			}

			// When the pointer leaves the label, the tooltip is hidden and the shown flag is
			// cleared, so the next entry shows it again.
			if( !txtNotes.ClientRectangle.Contains( notesLocation))
			{
				_notesToolTip.Hide( ParentForm);
				_notesToolTip.RemoveAll();
				_notesToolTipShown = false;
			}
		}

		private void OnNotesToolTipPopup( object sender, PopupEventArgs e)
		{
			var padding = 12;
			// Measured with the same Tahoma 9 font that the Draw handler uses, so the fit decision
			// matches what is painted.
			var textSize = TextRenderer.MeasureText( txtNotes.Text, new Font( "Tahoma", 9f));

			_notesFitOnOneLine = FitsOnOneLine( textSize.Width);

			if( _notesFitOnOneLine)
			{
				// One-line text keeps the system-computed size widened by 12 pixels; longer text
				// gets the fixed maximum box and wraps in Draw.
				e.ToolTipSize = new Size( e.ToolTipSize.Width + padding, e.ToolTipSize.Height);
			}
			else
			{
				e.ToolTipSize = new Size( MaxToolTipWidth, MaxToolTipHeight);
			}
		}

		private void OnNotesToolTipDraw( object sender, DrawToolTipEventArgs e)
		{
			e.DrawBackground();
			e.DrawBorder();

			using( var format = new StringFormat())
			{
				// Single-line text is drawn without wrapping or clipping; otherwise word trimming
				// lets it wrap within the fixed bounds.
				if( _notesFitOnOneLine)
				{
					format.Trimming = StringTrimming.Character;
					format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
				}
				else
				{
					format.Trimming = StringTrimming.Word;
				}

				format.LineAlignment = StringAlignment.Near;

				using( var font = new Font( "Tahoma", 9f))
				{
					e.Graphics.DrawString( e.ToolTipText, font, SystemBrushes.ActiveCaptionText, e.Bounds, format);
				}
			}
		}

		private void OnParentMouseMove( object sender, MouseEventArgs e)
		{
			UpdateNotesToolTip( sender, e);
		}

		private void OnIsLessThan3ChannelsChanged()
		{
			// Validation runs first so the Z checkbox is corrected before the enabled states and
			// warning are worked out from it.
			ValidateZAxis();
			UpdateZAxisEnabled();
			UpdateZWarningVisibility();
			UpdateAxisCheckBoxesEnabled();
		}

		/// <summary>
		/// Only when the behaviour asks for it, a checked Z on a box with fewer than three channels
		/// is unchecked. If Interface.AxesCount is zero, X and Y are then checked. Each change
		/// raises CheckedChanged and so reaches the axis callback.
		/// </summary>
		private void ValidateZAxis()
		{
			if( LessThan3ChannelBehaviour.ValidateZAxis)
			{
				if( _cbxZAxis.Checked)
				{
					if( IsLessThan3Channels)
					{
						_cbxZAxis.Checked = false;

						if( Interface.AxesCount == 0)
						{
							_cbxXAxis.Checked = true;
							_cbxYAxis.Checked = true;
						}
					}
				}
			}
		}

		private void UpdateZAxisEnabled()
		{
			// The Z label and checkbox are disabled together whenever fewer than three channels
			// are available.
			lblZAxis.Enabled = _cbxZAxis.Enabled = !IsLessThan3Channels;
		}

		protected override void OnEnabledChanged( EventArgs e)
		{
			// The Z warning depends on Enabled, so it is recomputed whenever Enabled changes.
			UpdateZWarningVisibility();

			base.OnEnabledChanged( e);
		}

		private void UpdateZWarningVisibility()
		{
			// The warning shows only when all three hold: fewer than three channels, control
			// enabled, and three-axis mode.
			lblZwarning.Visible = IsLessThan3Channels && Enabled && NvhMode == NvhBoxMode.ThreeAxis;
		}

		/// <summary>
		/// Locks the last checked axis so the user cannot uncheck every axis. For example, with
		/// only X checked, X is disabled; with X and Y checked, all are enabled. With fewer than
		/// three channels, Z is left out so its disabled state is untouched.
		/// </summary>
		private void UpdateAxisCheckBoxesEnabled()
		{
			CheckBox[] cbxAxes;

			if( IsLessThan3Channels)
			{
				cbxAxes = new[]{ _cbxXAxis, _cbxYAxis};
			}
			else
			{
				cbxAxes = new []{ _cbxXAxis, _cbxYAxis, _cbxZAxis};
			}

			if( cbxAxes.Count( checkBox => checkBox.Checked) == 1)
			{
				foreach( var checkBox in cbxAxes.Where( box => box.Checked))
				{
					checkBox.Enabled = false;
				}
			}
			else
			{
				foreach( var checkBox in cbxAxes)
				{
					checkBox.Enabled = true;
				}
			}
		}

		private void UpdateLayout()
		{
			// Layout is suspended while many visibilities and texts change and is resumed in
			// finally even if a step throws.
			SuspendLayout();

			try
			{
				var comboBoxInterface = Interface;
				// The three-axis layout needs both a three-axis-capable interface and sensor pair
				// and ThreeAxis mode.
				var isThreeAxis = SensorInterface.IsThreeAxisAvailable( comboBoxInterface, Sensor) && NvhMode == NvhBoxMode.ThreeAxis;

				UpdateAxisCheckBoxes(isThreeAxis);

				checkBoxesLayout.Visible = isThreeAxis;
				var hasThreeOutputs = comboBoxInterface.HardwareOutputCount == 3;
				var isIepe = Sensor.IsIepe;
				var channelLetters = new[]
				          {
				          	'A',
				          	'B',
				          	'C',
				          	'D'
				          };

				lblSensorProperties.Visible = !isThreeAxis;
				// IEPE sensors hide the interface combo and its label.
				_cbxInterfaces.Visible = lblBox.Visible = !isIepe;
				// Orientation editing appears only in the single-axis layout and never for
				// microphones.
				lblOrientation.Visible = _btnChangeOrientation.Visible = !isThreeAxis && !Sensor.IsMicrophone;

				if( !isThreeAxis)
				{
					var channelLetter = channelLetters[ChannelIndex];

					// The description format is chosen in order: IEPE first, then an interface
					// with three hardware outputs, then the generic format.
					if( isIepe)
					{
						lblSensorProperties.Text = string.Format( NoiseVibrationHarshness.Properties.Resources.NvhBoxIepeFormat, channelLetter);
					}
					else if( hasThreeOutputs)
					{
						lblSensorProperties.Text = string.Format( NoiseVibrationHarshness.Properties.Resources.NvhBoxThreeAxisFormat, channelLetter);
					}
					else
					{
						lblSensorProperties.Text = string.Format( NoiseVibrationHarshness.Properties.Resources.NvhBoxGenericFormat, channelLetter);
					}

					UpdateOrientation();
				}

				// Notes are refreshed in both layouts.
				UpdateNotesText();
			}
			finally
			{
				this.ResumeLayout();
			}
		}

		private void UpdateAxisCheckBoxes( bool isThreeAxis)
		{
			if( isThreeAxis)
			{
				// The handler is stored and cleared so CheckedChanged raised by these assignments
				// is not reported as a user edit, then restored afterwards.
				var axisChangedHandler = _axisChangedHandler;

				_axisChangedHandler = null;

				var comboBoxInterface = Interface;

				// Axes is indexed by casting the Axis value to int.
				_cbxXAxis.SetChecked(comboBoxInterface.Axes[(int) Axis.X]);
				_cbxYAxis.SetChecked(comboBoxInterface.Axes[(int) Axis.Y]);
				_cbxZAxis.SetChecked(comboBoxInterface.Axes[(int) Axis.Z]);

				_axisChangedHandler = axisChangedHandler;
			}
		}

		private void UpdateOrientation()
		{
			lblOrientation.Text = string.Format( Resources.NVHBox_UpdateOrientation_Orientation___0_, _sensorOrientation.Text );
		}

		private void UpdateSignalQualityRange( RangeD range)
		{
			// The equaliser scale always starts at zero; only the range's high end is used.
			_signalQualityVibration.Min = 0;
			_signalQualityVibration.Max = range.High;
		}

		private void OnXAxisCheckedChanged( object sender, EventArgs e)
		{
			OnAxisChanged( Axis.X, _cbxXAxis.Checked);
		}

		private void OnYAxisCheckedChanged( object sender, EventArgs e)
		{
			OnAxisChanged( Axis.Y, _cbxYAxis.Checked);
		}

		private void OnZAxisCheckedChanged( object sender, EventArgs e)
		{
			OnAxisChanged( Axis.Z, _cbxZAxis.Checked);
		}

		private void OnAxisChanged( Axis axis, bool isChecked)
		{
			// Enabled states are refreshed before the owner hears about the change.
			UpdateAxisCheckBoxesEnabled();

			_axisChangedHandler?.Invoke( axis, isChecked, BoxIndex);
		}

		private void OnInterfaceSelectionChangeCommitted( object sender, EventArgs e)
		{
			// Both a selected interface and a selected sensor are required, since UpdateLayout
			// reads both.
			if( _cbxInterfaces.SelectedItem == null || _cbxSensors.SelectedItem == null)
			{
				return;
			}

			_interfaceSelectedIndexChanged?.Invoke( Interface, BoxIndex);
			UpdateLayout();
		}

		private void OnSensorSelectionChangeCommitted( object sender, EventArgs e)
		{
			if( _cbxInterfaces.SelectedItem == null || _cbxSensors.SelectedItem == null)
			{
				return;
			}

			_sensorSelectedIndexChanged?.Invoke( Sensor, BoxIndex);

			UpdateLayout();
		}

		private NvhBoxOrientation _orientationPopup;

		private void OnEditOrientationLinkClicked( object sender, LinkLabelLinkClickedEventArgs e)
		{
			// A new popup is created on each click, seeded with the current orientation.
			_orientationPopup = new NvhBoxOrientation( SensorInterfaceManager.CreateOrientationItems(), _sensorOrientation.SensorOrientation);
			_orientationPopup.OrientationChanged += OnOrientationChanged;

			var linkLocation = new Point( _btnChangeOrientation.Right, _btnChangeOrientation.Top);
			var screenLocation = orientationFlowLayoutPanel.PointToScreen( linkLocation);
			var rect = MelnoZaHelp.MainForm.RectangleToScreen( MelnoZaHelp.MainForm.ClientRectangle);
			// The popup opens at the link's top-right corner, moved so it stays inside the main
			// form's client area.
			var popupLocation = PopupHelper.MovePopupInsideMain( screenLocation, rect, _orientationPopup.Size);

			// Losing focus hides the popup.
			_orientationPopup.Deactivate += OnOrientationPopupDeactivate;
			_orientationPopup.Show( popupLocation);
		}

		private void OnOrientationPopupDeactivate( object sender, EventArgs e)
		{
			if( _orientationPopup != null)
			{
				if( _orientationPopup.Visible)
				{
					_orientationPopup.Hide();
				}
			}	
		}

		private void OnOrientationChanged( SensorOrientation orientation)
		{
			// The owner is told first; then the local copy, every sensor item and the label are
			// updated.
			_sensorOrientationChanged?.Invoke( orientation, BoxIndex);

			_sensorOrientation = SensorOrientationItem.CreateItem( orientation);

			ApplyNotesAndOrientationToSensors();
			UpdateOrientation();
		}

		private void OnNotesPopupDeactivate( object sender, EventArgs e)
		{
			// Notes are reported to the owner only when the popup loses focus, not on each text
			// change.
			_sensorNotesChanged?.Invoke(_notes, BoxIndex);

			ActiveControl = null;
			_notesPopup.Hide();
		}

		private void OnNotesTextChanged( string text)
		{
			// Notes are trimmed, so text of only spaces counts as empty and brings back the
			// placeholder.
			_notes = text.Trim();

			UpdateNotesText();

			ApplyNotesAndOrientationToSensors();
		}

		private void UpdateNotesText()
		{
			if( string.IsNullOrEmpty( _notes))
			{
				// Empty notes show a grey placeholder prompt instead.
				txtNotes.ForeColor = Color.Gray;
				txtNotes.Text = Resources.Click_here_to_add_notes;
			}
			else
			{
				txtNotes.ResetForeColor();
				// Line breaks become spaces so multi-line notes fit the one-line label.
				txtNotes.Text = _notes.Replace(Environment.NewLine, " ");
			}
		}

		private void ApplyNotesAndOrientationToSensors()
		{
			// Every sensor item shares the same notes and orientation, so whichever sensor is
			// selected carries them.
			foreach( var sensor in _cbxSensors.Items.OfType<SensorInput>())
			{
				sensor.Notes = _notes;
				sensor.SensorOrientation = _sensorOrientation.SensorOrientation;
			}
		}

		private NvhBoxNotes _notesPopup;

		/// <summary>
		/// Pressing on the notes label opens a new notes editor popup at the label's top-left
		/// corner, kept inside the main form.
		/// </summary>
		private void OnNotesMouseDown( object sender, MouseEventArgs e)
		{
			_notesPopup = new NvhBoxNotes( _notes);
			_notesPopup.TextChanged += OnNotesTextChanged;
			
			var notesLocation = new Point( txtNotes.Left, txtNotes.Top);
			var screenLocation = notesTableLayoutPanel.PointToScreen( notesLocation);
			var rect = MelnoZaHelp.MainForm.RectangleToScreen(MelnoZaHelp.MainForm.ClientRectangle);
			var loc = PopupHelper.MovePopupInsideMain( screenLocation, rect, _notesPopup.Size);

			_notesPopup.Deactivate += OnNotesPopupDeactivate;

			_notesPopup.Show( loc);
		}

		private void OnLocationSelectionChangeCommitted( object sender, EventArgs e)
		{
			// The owner is told first, then the equaliser scale follows the newly selected range.
			_voltageRangeSelectedIndexChanged?.Invoke( VoltageRange, BoxIndex);

			UpdateSignalQualityRange( VoltageRange.Range);
		}

		private void OnSensorChangeConfirmation( object sender, ChangeConfirmingComboCancelEventArgs e)
		{
			// Declining the warning cancels the change, so the sensor selection stays as it was.
			var result = VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this);

			e.Cancel = !result;
		}

		private void OnLocationChangeConfirmation( object sender, ChangeConfirmingComboCancelEventArgs e)
		{
			var result = VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this);

			e.Cancel = !result;
		}

		private void OnAxisChangeConfirmation( object sender, ChangeConfirmingCheckBoxCancelEventArgs e)
		{
			var result = VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this);

			e.Cancel = !result;
		}

		protected override void Dispose( bool disposing)
		{
			if( disposing)
			{
				if( components != null)
				{
					components.Dispose();
					Parent.MouseMove -= OnParentMouseMove;
					Load -= OnBoxLoad;
					txtNotes.Paint -= OnNotesPaint;
				}
			}

			base.Dispose( disposing);
		}

		private IContainer components;
		private TableLayoutPanel checkBoxesLayout;
		private Label lblYAxis;
		private ChangeConfirmingCheckBox _cbxXAxis;
		private ChangeConfirmingCheckBox _cbxYAxis;
		private ChangeConfirmingCheckBox _cbxZAxis;
		private Label _descriptionLabel1;
		private Label lblZAxis;
		private ComboBox _cbxInterfaces;
		private Label lblBox;
		private EqualiserControl _signalQualityVibration;
		private GroupBox _gbxContainer;
		private TableLayoutPanel rightTableLayout;
		private FlowLayoutPanel orientationFlowLayoutPanel;
		private TableLayoutPanel sensorPropertiesTableLayout;
		private Label lblSensorProperties;
		private LinkLabel _btnChangeOrientation;
		private Label lblOrientation;
		private Label lblNotes;
		private TableLayoutPanel notesTableLayoutPanel;
		private Label txtNotes;
		private TableLayoutPanel nvhBoxTableLayout;
		private ChangeConfirmingComboBox _cbxLocation;
		private Label lblLocation;
		private TableLayoutPanel tableLayoutPanel2;
		private Label lblSensor;
		private ChangeConfirmingComboBox _cbxSensors;
		private Velbebex.Common.Controls.Skinned.Label lblZwarning;

		/// <summary>
		/// Builds the nested layout panels, applies localized resources by resource name, and wires
		/// the confirmation and change events. Several controls use resource names that differ from
		/// their field names; for example _descriptionLabel1 uses lblXAxis.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager( typeof( NVHBox));
			this.checkBoxesLayout = new TableLayoutPanel();
			this.lblYAxis = new Label();
			this._cbxXAxis = new ChangeConfirmingCheckBox();
			this._cbxYAxis = new ChangeConfirmingCheckBox();
			this._cbxZAxis = new ChangeConfirmingCheckBox();
			this._descriptionLabel1 = new Label();
			this.lblZAxis = new Label();
			this.lblZwarning = new Velbebex.Common.Controls.Skinned.Label();
			this._cbxInterfaces = new ComboBox();
			this.lblBox = new Label();
			this._gbxContainer = new GroupBox();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.rightTableLayout = new TableLayoutPanel();
			this.sensorPropertiesTableLayout = new TableLayoutPanel();
			this.lblSensorProperties = new Label();
			this.orientationFlowLayoutPanel = new FlowLayoutPanel();
			this.lblOrientation = new Label();
			this._btnChangeOrientation = new LinkLabel();
			this.nvhBoxTableLayout = new TableLayoutPanel();
			this.lblSensor = new Label();
			this._cbxSensors = new ChangeConfirmingComboBox();
			this._signalQualityVibration = new EqualiserControl();
			this.notesTableLayoutPanel = new TableLayoutPanel();
			this.lblNotes = new Label();
			this.txtNotes = new Label();
			this.lblLocation = new Label();
			this._cbxLocation = new ChangeConfirmingComboBox();
			this.checkBoxesLayout.SuspendLayout();
			this._gbxContainer.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.rightTableLayout.SuspendLayout();
			this.sensorPropertiesTableLayout.SuspendLayout();
			this.orientationFlowLayoutPanel.SuspendLayout();
			this.nvhBoxTableLayout.SuspendLayout();
			this.notesTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxesLayout
			// 
			resources.ApplyResources( this.checkBoxesLayout, "CheckBoxesLayout");
			this.checkBoxesLayout.Controls.Add( this.lblYAxis, 0, 1);
			this.checkBoxesLayout.Controls.Add( this._cbxXAxis, 1, 0);
			this.checkBoxesLayout.Controls.Add( this._cbxYAxis, 1, 1);
			this.checkBoxesLayout.Controls.Add( this._cbxZAxis, 1, 2);
			this.checkBoxesLayout.Controls.Add( this._descriptionLabel1, 0, 0);
			this.checkBoxesLayout.Controls.Add( this.lblZAxis, 0, 2);
			this.checkBoxesLayout.Controls.Add( this.lblZwarning, 2, 2);
			this.checkBoxesLayout.Name = "CheckBoxesLayout";
			// 
			// lblYAxis
			// 
			resources.ApplyResources( this.lblYAxis, "lblYAxis");
			this.lblYAxis.Name = "lblYAxis";
			// 
			// _cbxXAxis
			// 
			resources.ApplyResources( this._cbxXAxis, "cbxXAxis");
			this._cbxXAxis.Name = "cbxXAxis";
			this._cbxXAxis.UseVisualStyleBackColor = true;
			this._cbxXAxis.UserCheckStateChangeConfirmation += this.OnAxisChangeConfirmation;
			this._cbxXAxis.CheckedChanged += this.OnXAxisCheckedChanged;
			// 
			// _cbxYAxis
			// 
			resources.ApplyResources( this._cbxYAxis, "cbxYAxis");
			this._cbxYAxis.Name = "cbxYAxis";
			this._cbxYAxis.UseVisualStyleBackColor = true;
			this._cbxYAxis.UserCheckStateChangeConfirmation += this.OnAxisChangeConfirmation;
			this._cbxYAxis.CheckedChanged += this.OnYAxisCheckedChanged;
			// 
			// _cbxZAxis
			// 
			resources.ApplyResources( this._cbxZAxis, "cbxZAxis");
			this._cbxZAxis.Name = "cbxZAxis";
			this._cbxZAxis.UseVisualStyleBackColor = true;
			this._cbxZAxis.UserCheckStateChangeConfirmation += this.OnAxisChangeConfirmation;
			this._cbxZAxis.CheckedChanged += this.OnZAxisCheckedChanged;
			// 
			// _descriptionLabel1
			// 
			resources.ApplyResources( this._descriptionLabel1, "lblXAxis");
			this._descriptionLabel1.Name = "lblXAxis";
			// 
			// lblZAxis
			// 
			resources.ApplyResources( this.lblZAxis, "lblZAxis");
			this.lblZAxis.Name = "lblZAxis";
			// 
			// lblZwarning
			// 
			resources.ApplyResources( this.lblZwarning, "lblZwarning");
			this.lblZwarning.Name = "lblZwarning";
			// 
			// _cbxInterfaces
			// 
			resources.ApplyResources( this._cbxInterfaces, "_cbxInterfaces");
			this._cbxInterfaces.DropDownStyle = ComboBoxStyle.DropDownList;
			this._cbxInterfaces.FormattingEnabled = true;
			this._cbxInterfaces.Name = "_cbxInterfaces";
			this._cbxInterfaces.SelectionChangeCommitted += this.OnInterfaceSelectionChangeCommitted;
			// 
			// lblBox
			// 
			resources.ApplyResources( this.lblBox, "lblBox");
			this.lblBox.Name = "lblBox";
			// 
			// _gbxContainer
			// 
			resources.ApplyResources( this._gbxContainer, "_gbxContainer");
			this._gbxContainer.Controls.Add( this.tableLayoutPanel2);
			this._gbxContainer.Name = "_gbxContainer";
			this._gbxContainer.TabStop = false;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources( this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add( this.rightTableLayout, 1, 0);
			this.tableLayoutPanel2.Controls.Add( this.nvhBoxTableLayout, 0, 0);
			this.tableLayoutPanel2.Controls.Add( this._signalQualityVibration, 0, 1);
			this.tableLayoutPanel2.Controls.Add( this.notesTableLayoutPanel, 1, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// rightTableLayout
			// 
			resources.ApplyResources( this.rightTableLayout, "rightTableLayout");
			this.rightTableLayout.Controls.Add( this.sensorPropertiesTableLayout, 0, 1);
			this.rightTableLayout.Controls.Add( this.checkBoxesLayout, 0, 0);
			this.rightTableLayout.Name = "rightTableLayout";
			// 
			// sensorPropertiesTableLayout
			// 
			resources.ApplyResources( this.sensorPropertiesTableLayout, "sensorPropertiesTableLayout");
			this.sensorPropertiesTableLayout.Controls.Add( this.lblSensorProperties, 0, 0);
			this.sensorPropertiesTableLayout.Controls.Add( this.orientationFlowLayoutPanel, 0, 1);
			this.sensorPropertiesTableLayout.Name = "sensorPropertiesTableLayout";
			// 
			// lblSensorProperties
			// 
			resources.ApplyResources( this.lblSensorProperties, "lblHwDescription");
			this.lblSensorProperties.Name = "lblHwDescription";
			// 
			// orientationFlowLayoutPanel
			// 
			resources.ApplyResources( this.orientationFlowLayoutPanel, "orientationFlowLayoutPanel");
			this.orientationFlowLayoutPanel.Controls.Add( this.lblOrientation);
			this.orientationFlowLayoutPanel.Controls.Add( this._btnChangeOrientation);
			this.orientationFlowLayoutPanel.Name = "orientationFlowLayoutPanel";
			// 
			// lblOrientation
			// 
			resources.ApplyResources( this.lblOrientation, "lblOrientation");
			this.lblOrientation.Name = "lblOrientation";
			// 
			// _btnChangeOrientation
			// 
			resources.ApplyResources( this._btnChangeOrientation, "lblEditOrientation");
			this._btnChangeOrientation.Name = "lblEditOrientation";
			this._btnChangeOrientation.TabStop = true;
			this._btnChangeOrientation.LinkClicked += this.OnEditOrientationLinkClicked;
			// 
			// nvhBoxTableLayout
			// 
			resources.ApplyResources( this.nvhBoxTableLayout, "nvhBoxTableLayout");
			this.nvhBoxTableLayout.Controls.Add( this.lblBox, 0, 0);
			this.nvhBoxTableLayout.Controls.Add( this.lblSensor, 0, 1);
			this.nvhBoxTableLayout.Controls.Add( this._cbxSensors, 1, 1);
			this.nvhBoxTableLayout.Controls.Add( this._cbxInterfaces, 1, 0);
			this.nvhBoxTableLayout.Name = "nvhBoxTableLayout";
			// 
			// lblSensor
			// 
			resources.ApplyResources( this.lblSensor, "lblSensor");
			this.lblSensor.Name = "lblSensor";
			// 
			// _cbxSensors
			// 
			resources.ApplyResources( this._cbxSensors, "_cbxSensors");
			this._cbxSensors.DropDownStyle = ComboBoxStyle.DropDownList;
			this._cbxSensors.FormattingEnabled = true;
			this._cbxSensors.Name = "_cbxSensors";
			this._cbxSensors.UserIndexChangeConfirmation += this.OnSensorChangeConfirmation;
			this._cbxSensors.SelectionChangeCommitted += this.OnSensorSelectionChangeCommitted;
			// 
			// _signalQualityVibration
			// 
			resources.ApplyResources( this._signalQualityVibration, "_signalQualityVibration");
			this._signalQualityVibration.Horizontal = true;
			this._signalQualityVibration.Name = "_signalQualityVibration";
			// 
			// notesTableLayoutPanel
			// 
			resources.ApplyResources( this.notesTableLayoutPanel, "notesTableLayoutPanel");
			this.notesTableLayoutPanel.Controls.Add( this.lblNotes, 2, 0);
			this.notesTableLayoutPanel.Controls.Add( this.txtNotes, 3, 0);
			this.notesTableLayoutPanel.Controls.Add( this.lblLocation, 0, 0);
			this.notesTableLayoutPanel.Controls.Add( this._cbxLocation, 1, 0);
			this.notesTableLayoutPanel.Name = "notesTableLayoutPanel";
			// 
			// lblNotes
			// 
			resources.ApplyResources( this.lblNotes, "lblNotes");
			this.lblNotes.Name = "lblNotes";
			// 
			// txtNotes
			// 
			this.txtNotes.AutoEllipsis = true;
			resources.ApplyResources( this.txtNotes, "txtNotes");
			this.txtNotes.BackColor = SystemColors.Window;
			this.txtNotes.BorderStyle = BorderStyle.FixedSingle;
			this.txtNotes.Cursor = Cursors.IBeam;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.UseMnemonic = false;
			this.txtNotes.MouseDown += this.OnNotesMouseDown;
			// 
			// lblLocation
			// 
			resources.ApplyResources( this.lblLocation, "lblLocation");
			this.lblLocation.Name = "lblLocation";
			// 
			// _cbxLocation
			// 
			this._cbxLocation.DropDownStyle = ComboBoxStyle.DropDownList;
			this._cbxLocation.FormattingEnabled = true;
			resources.ApplyResources( this._cbxLocation, "_cbxLocation");
			this._cbxLocation.Name = "_cbxLocation";
			this._cbxLocation.UserIndexChangeConfirmation += this.OnLocationChangeConfirmation;
			this._cbxLocation.SelectionChangeCommitted += this.OnLocationSelectionChangeCommitted;
			// 
			// NVHBox
			// 
			resources.ApplyResources( this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this._gbxContainer);
			this.Name = "NVHBox";
			this.checkBoxesLayout.ResumeLayout( false);
			this.checkBoxesLayout.PerformLayout();
			this._gbxContainer.ResumeLayout( false);
			this._gbxContainer.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout( false);
			this.tableLayoutPanel2.PerformLayout();
			this.rightTableLayout.ResumeLayout( false);
			this.rightTableLayout.PerformLayout();
			this.sensorPropertiesTableLayout.ResumeLayout( false);
			this.sensorPropertiesTableLayout.PerformLayout();
			this.orientationFlowLayoutPanel.ResumeLayout( false);
			this.orientationFlowLayoutPanel.PerformLayout();
			this.nvhBoxTableLayout.ResumeLayout( false);
			this.nvhBoxTableLayout.PerformLayout();
			this.notesTableLayoutPanel.ResumeLayout( false);
			this.notesTableLayoutPanel.PerformLayout();
			this.ResumeLayout( false);
			this.PerformLayout();
		}
	}
}
