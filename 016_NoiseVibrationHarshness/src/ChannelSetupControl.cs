using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuavoRix.Windows;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using Velbebex.Common.Controls;

[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's just plain complex (it's flagged because it uses many pies)" )]
internal partial class ChannelSetupControl : UserControl
{
    private IVibrationSettings _vibrationSettings;
    private NvhHardwareConfiguration _hardwareConfiguration;
    private bool _initialRange;

    public ChannelSetupControl()
    {
        InitializeComponent();
        // The container reports each edit with a box number, which the handlers below use as an
        // index into NvhBoxConfigurations.
        _nvhBoxContainer.HookupChangedEvents( OnAxisEnabled, OnInterfaceChanged, OnSensorChanged, OnNotesEdited, OnSensorOrientationChanged, OnVoltageRangeChanged );
    }

    /// <summary>
    ///     Raised when a configuration setting governing the hardware has changed.
    /// </summary>
    public event Action ConfigurationChanged;

    /// <summary>
    ///     Raised when a channel setup setting has changed at the user's request
    ///     Catch this event to save the current settings.
    /// </summary>
    public event Action ChannelSetupChanged;

    /// <summary>
    ///     Raised when the new channel setup requires the tachometer channel to be changed,
    ///     so that the user can be warned that they are going to lose their data.
    /// </summary>
    public event Action TachChannelChangeRequested;

    /// <summary>
    ///     Raised when the sensor of one of the boxes has changed.
    /// </summary>
    public event Action SensorChanged;

    public void SetSignalQuality( double quality, int channelNumber )
    {
        _nvhBoxContainer.SetVibrationSignalQuality( quality, channelNumber );
    }

    public void ResetHistory()
    {
        _nvhBoxContainer.ResetHistory();
    }

    public void BindSettings( IVibrationSettings vibrationSettings )
    {
        _vibrationSettings = vibrationSettings;
        _hardwareConfiguration = vibrationSettings.NvhHardwareConfiguration;
        _hardwareConfiguration.NotifySensorChanged += OnNotifySensorChanged;
        // The handler is detached while the data source is swapped, because rebinding moves the
        // selection and would otherwise run the mode-change path with its tach request and change
        // events.
        _cbxMode.SelectedIndexChanged -= OnModeChange;
        _cbxMode.DataSource = _vibrationSettings.AvailableSensorSetups;
        _cbxMode.SelectedIndexChanged += OnModeChange;
        _cbxMode.DisplayMember = "Text";
        _nvhBoxContainer.SetVibrationSettings( vibrationSettings );
        // SetConfiguration is registered as a listener, so later configuration changes refresh the
        // combo, box count and boxes.
        vibrationSettings.AddConfigurationListener( SetConfiguration );
    }

    /// <summary>
    ///     Tries to update the drop down box with any new options that might have appeared e.g. for new devices
    /// </summary>
    public void RefreshSensorSetups()
    {
        var availableSensorSetups = _vibrationSettings.AvailableSensorSetups;
        var currentItems = _cbxMode.Items.Cast<SensorSetupItem>().ToArray();
        // SequenceEqual compares the items in order, so the same setups in a new order still
        // rebind the list.
        var alreadyOurOfDate = currentItems.SequenceEqual( availableSensorSetups );
        if ( alreadyOurOfDate )
        {
            return;
        }
        // The selection is read before rebinding so the same setup can be reselected afterwards;
        // SetSensorModeChange throws if that setup is no longer offered.
        var previousSelection = GetSelectedSensorSetup();
        _cbxMode.SelectedIndexChanged -= OnModeChange;
        _cbxMode.DataSource = availableSensorSetups;
        _cbxMode.SelectedIndexChanged += OnModeChange;
        SetSensorModeChange( previousSelection );
    }

    public void UpdateSensorLists()
    {
        _nvhBoxContainer.UpdateSensorLists( _hardwareConfiguration.NvhBoxConfigurations );
    }

    public void RequestTachChannelChangeIfNeeded()
    {
        // When the tach channel cannot be freed, no tach change is requested at all.
        if ( _vibrationSettings.FileLoadingBehavior.CanFreeUpTachChannel )
        {
            // The count comes from the current selection, so this must run after the combo or
            // up-down already holds the new choice.
            var numChannelsToUse = NumChannelsRequired(); // Work out what we'd be switching the hardware to
            var newTachSetup = _hardwareConfiguration.TachChangeRequired( numChannelsToUse );
            // If the tach data will be wiped, ask the user for permission
            if ( newTachSetup )
            {
                TachChannelChangeRequested?.Invoke();
            }
        }
    }

    public void UpdateRanges()
    {
        _nvhBoxContainer.UpdateRanges( _hardwareConfiguration.NvhBoxConfigurations );
    }

    public void ResetLessThanThreeChannels()
    {
        _nvhBoxContainer.ResetIsLessThanThreeChannels();
    }

    public void SetEnabled( bool enable )
    {
        _cbxMode.Enabled = enable;
        _nudNoOfBoxes.Enabled = enable;
        _nudNoOfBoxesLabel.Enabled = enable;

        _nvhBoxContainer.Enable( enable );
    }

    internal void EnableContainer( bool b )
    {
        _nvhBoxContainer.Enable( b );
    }

    private void OnNotifySensorChanged( int boxIndex, SensorInput newSensor )
    {
        _nvhBoxContainer.UpdateSensor( boxIndex, newSensor );
    }

    private void OnNotesEdited( string notes, int boxNumber )
    {
        _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Sensor.Notes = notes;
    }

    private void OnSensorOrientationChanged( SensorOrientation orientation, int boxNumber )
    {
        _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Sensor.SensorOrientation = orientation;
    }

    private void OnSensorChanged( SensorInput newSensor, int boxNumber )
    {
        // Equal sensors are ignored so that re-selecting the same sensor raises no change events.
        var equal = _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Sensor.Equals( newSensor );
        if ( !equal )
        {
            // A deep copy is stored so later edits to the passed sensor do not alter the
            // configuration.
            _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Sensor = newSensor.DeepCopy();
            _nvhBoxContainer.UpdateNoiseVibrationBox( _hardwareConfiguration.NvhBoxConfigurations[boxNumber], boxNumber );
            ChannelSetupChanged?.Invoke();
            SensorChanged?.Invoke();
        }
    }

    private void OnInterfaceChanged( Interface newInterface, int boxNumber )
    {
        var equal = _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Interface.Equals( newInterface );
        if ( !equal )
        {
            _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Interface = newInterface.DeepCopy();
            _nvhBoxContainer.UpdateNoiseVibrationBox( _hardwareConfiguration.NvhBoxConfigurations[boxNumber], boxNumber );
        }
    }

    private void OnVoltageRangeChanged( IVoltageRange voltageRange, int boxNumber )
    {
        _hardwareConfiguration.NvhBoxConfigurations[boxNumber].VoltageRange = voltageRange;
        ChannelSetupChanged?.Invoke();
        ConfigurationChanged?.Invoke();
    }

    private void OnAxisEnabled( Axis axis, bool enabled, int boxNumber )
    {
        // The Axis value is the index into the Axes flags, so the enum order must match the Axes
        // layout.
        _hardwareConfiguration.NvhBoxConfigurations[boxNumber].Interface.Axes[( int )axis] = enabled;
        ChannelSetupChanged?.Invoke();
        ConfigurationChanged?.Invoke();
    }

    private void SetConfiguration()
    {
        SetSensorModeChange( _hardwareConfiguration.SensorSetup );
        // The box count is only pushed to the up-down in Multiple mode; other modes leave its
        // value as it was.
        if ( _hardwareConfiguration.SensorSetup == SensorSetup.Multiple )
        {
            // SetValue is used here, so the value-change confirmation prompt is not shown for a
            // value coming from settings.
            _nudNoOfBoxes.SetValue( _hardwareConfiguration.NvhBoxConfigurations.Count );
        }

        _nvhBoxContainer.SetBoxes( _hardwareConfiguration.NvhBoxConfigurations );
        UpdateVisibilityOfMultiElement();
    }

    private SensorSetup GetSelectedSensorSetup()
    {
        // This throws a NullReferenceException if nothing is selected or the selected item is not
        // a SensorSetupItem.
        return ( _cbxMode.SelectedItem as SensorSetupItem ).SensorSetup;
    }

    private void SetSensorModeChange( SensorSetup setup )
    {
        // Single throws if no item or more than one item matches the setup.
        var matching = _cbxMode.Items.Cast<SensorSetupItem>().Single( a => a.SensorSetup == setup );
        var idx = _cbxMode.Items.IndexOf( matching );
        // The index is only assigned when it differs, so OnModeChange does not run again for the
        // current selection.
        if ( idx != _cbxMode.SelectedIndex )
        {
            _cbxMode.SelectedIndex = idx;
        }
    }

    private void OnModeChange( object sender, EventArgs e )
    {
        // The tach request comes first, so any warning is raised before the configuration and
        // listeners see the new mode.
        RequestTachChannelChangeIfNeeded();
        var sensorSetup = GetSelectedSensorSetup();
        _hardwareConfiguration.SensorSetup = sensorSetup;
        UpdateVisibilityOfMultiElement();
        MelnozaUsageStats.TrackNvhModeUsed( _hardwareConfiguration.SensorSetup.ToString() );
        ChannelSetupChanged?.Invoke();
        ConfigurationChanged?.Invoke();
        // This reset only happens if _initialRange is set; the flag is then cleared so it happens
        // once.
        if ( _initialRange )
        {
            _vibrationSettings.ResetHorizontalRange();
            _initialRange = false;
        }
    }

    /// <summary>
    ///     Makes the up-down control visible or invisible depending on if the multiple option is selected
    /// </summary>
    private void UpdateVisibilityOfMultiElement()
    {
        _nudNoOfBoxes.Visible = _hardwareConfiguration.SensorSetup == SensorSetup.Multiple;
        _nudNoOfBoxesLabel.Visible = _hardwareConfiguration.SensorSetup == SensorSetup.Multiple;
    }

    /// <summary>
    ///     Works out how many NvhBoxes are required, for the current selection
    /// </summary>
    private int NumChannelsRequired()
    {
        int channelsRequired;
        switch ( GetSelectedSensorSetup() )
        {
            case SensorSetup.Single:
                channelsRequired = 1;
                break;
            case SensorSetup.ThreeAxis:
                channelsRequired = 3;
                break;
            case SensorSetup.Multiple:
                // The cast truncates any fraction; for example 2.7 becomes 2, and the up-down is
                // set back to 2.
                channelsRequired = ( int )_nudNoOfBoxes.Value;
                if ( channelsRequired != _nudNoOfBoxes.Value )
                {
                    _nudNoOfBoxes.SetValue( channelsRequired ); // So we get the right data back
                }
                break;
            case SensorSetup.ThreeAxisPlusSingle:
                channelsRequired = 4;
                break;
            default:
                // Any SensorSetup value not listed above is rejected here.
                throw new ArgumentOutOfRangeException();
        }
        return channelsRequired;
    }

    private void OnNoOfBoxesChange( object sender, EventArgs e )
    {
        RequestTachChannelChangeIfNeeded();
        // Individual numeric changes are allowed for the multiple box setting
        var expectedBoxes = ( int )_nudNoOfBoxes.Value;
        // A fractional value is truncated and written back so the display matches the count in
        // use, for example 3.5 becomes 3.
        if ( expectedBoxes != _nudNoOfBoxes.Value )
        {
            _nudNoOfBoxes.SetValue( expectedBoxes ); // So that we are showing the updated value
        }
        var modified = _hardwareConfiguration.SetConfiguration( expectedBoxes );
        if ( !modified )
        {
            // When SetConfiguration reports no change, the up-down is set back to the actual box
            // count.
            _nudNoOfBoxes.SetValue( _hardwareConfiguration.NvhBoxConfigurations.Count ); // To ensure that we don't keep trying to get back the cleared structure
        }
        ChannelSetupChanged?.Invoke();
        ConfigurationChanged?.Invoke();
    }

    private void Mode_UserIndexChangeConfirmation( object sender, ChangeConfirmingComboCancelEventArgs e )
    {
        var changeConfirmed = NoiseVibrationHarshness.VibrationAnalyser.WarnUserThatChangingASettingWillClearData( this );

        // Only allow this change while the device is connected
        var va = NoiseVibrationHarshness.VibrationAnalyser.FindVibrationAnalyzerInstance( this );
        // The change is refused if the user declines or the device is not connected; the user is
        // asked before the connection is checked.
        e.Cancel = !changeConfirmed || !va.DeviceIsConnected;
    }

    private void _nbrNumberOfBoxes_UserValueChangeConfirmation( object sender, ChangeConfirmingNumericUpDownCancelEventArgs e )
    {
        // Before we make a real change, check with the user that they're OK with this too
        var changeConfirmed = NoiseVibrationHarshness.VibrationAnalyser.WarnUserThatChangingASettingWillClearData( this );
        // The box count may change while disconnected; only the user's confirmation is checked.
        e.Cancel = !changeConfirmed;
    }
}
