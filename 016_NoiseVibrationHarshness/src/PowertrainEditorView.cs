/*
 * Edits a powertrain view model through WinForms controls bound via a BindingSource, and keeps the
 * layout in step with the model's property changes. Assigning ViewModel wires the engine and tire
 * sub-editors, sets the visibility of the ratio tables, places the tires by engine position and
 * subscribes to PropertyChanged. Each later change refreshes the radio buttons, the background
 * image or a table's visibility, then re-evaluates which vibration orders the shared
 * VibrationController enables. GetWizardStages builds the wizard stages and registers this view
 * and the gearing stage as tach listeners, and DisposeWizardStages removes the gearing
 * registration and disposes the stages. Setting a VCI handler controls the custom PID button,
 * whose pop-up may reset captured analyser data.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex;
using Velbebex.Automotive.OBD;
using Velbebex.Common;
using TSWizards;

/// <summary>
///     Editor for the powertrain: the engine, the front and rear tires and the transmission.
///     <para></para>
///     The engine view shows the engine properties ( EngineEditorView ), the tire views show the front
///     and rear tires ( TireEditorView, told apart by .IsRear ).
///     <para></para>
///     The transmission part lets the user select the drive type of the drive-train, as well as the final drive and
///     rear differential ratios (where applicable).
/// </summary>
internal class PowertrainEditorView
    : UserControl,
        IPowertrainEditor,
        IVciStateMachineStateListener,
        ITachInputChangedListener
{

    #region Constructor(s), destructor

    /// <summary>
    ///     For the <see cref="IServiceProvider" />.
    /// </summary>
    /// <param name="provider">Service provider, it must offer an instance of <see cref="PowertrainEditorViewModel" />.</param>
    public PowertrainEditorView(IServiceProvider provider)
        : this( provider.GetRequiredService<PowertrainEditorViewModel>(), provider.GetRequiredService<VibrationController>() ) { }

    /// <summary>
    ///     Default constructor
    /// </summary>
    public PowertrainEditorView(
        PowertrainEditorViewModel model,
        VibrationController vibrationController)
    {
        // Assigned before anything else, so the field is ready whenever _OnPropertyChanged later
        // reads it.
        this.vibrationController = vibrationController;

        // Must run before ViewModel is set, because the setter writes to _dataSource and the
        // editor views, which stay null until the designer code creates them.
        InitializeComponent();
        ViewModel = model;

        // Feature flags decide visibility: the advanced button is hidden unless
        // "ShowAdvancedButton" is on, and the PID button is shown unless "UsingCustomObdii" is
        // off.
        _advanded.Visible = FeaturesLookup.GetInstance().GetFeatureBool( "ShowAdvancedButton", false );
        _configurePidsButton.Visible = FeaturesLookup.GetInstance().GetFeatureBool( "UsingCustomObdii", true );
        // Detaches from the view model on disposal, so model changes no longer call into a
        // disposed control.
        Disposed += _OnDispose;
    }

    #endregion

    #region Private Data

    /// <summary>
    ///     Our  VibrationController
    /// </summary>
    private readonly VibrationController vibrationController;

    /// <summary>
    ///     Our view's viewModel
    /// </summary>
    private PowertrainEditorViewModel powertrainEditorViewModel;

    /// <summary>
    ///     our tach controller.
    /// </summary>
    private ITachController tachController;

    /// <summary>
    ///     our VCI communications handler
    /// </summary>
    private VciCommunicationHandler vciCommunicationsHandler;
    /// <summary>
    ///     the pop up for configuring the custom OBDII pids.
    /// </summary>
    private ObdiiControllerPopUp _obdIIControllerPids;

    /// <summary>
    ///     our TSWizard stages
    /// </summary>
    private List<BaseStep> tsWizardStages = new();
    #endregion

    #region Designer Data

    private IContainer components;
    private GroupBoxDoubleBuffered groupBoxCarTransmission;
    private ErrorProvider errorProvider;
    /// <summary>
    /// Bound to TireCorrectionFactor with three decimal places.
    /// </summary>
    private NumericUpDown _numericUpDownTyreCorr;
    private Label label3;
    /// <summary>
    /// Each drive-type radio button carries its TransmissionDriveType in Tag, which
    /// _DriveType_CheckedChanged casts back.
    /// </summary>
    private RadioButton _rwd;
    private RadioButton _fwd;
    private TableLayoutPanel tableLayoutPanel2;
    /// <summary>
    /// Grid holding the engine editor, both tire editors, both ratio tables and the direction icon;
    /// its background image shows the drive type for the current engine position.
    /// </summary>
    private TableLayoutPanel _imageTable;
    private TableLayoutPanel _rearDiffRatioTable;
    private NumericUpDown _rearDiffRatio;
    private Label label7;
    private RadioButton _awd;
    private TableLayoutPanel tableLayoutPanel1;
    private RadioButton _4wd;
    private Button _advanded;
    private TableLayoutPanel tableLayoutPanel4;
    private Button _configurePidsButton;
    /// <summary>
    /// Its DataSource holds the current view model, and the ViewModel getter reads it back from
    /// here.
    /// </summary>
    private BindingSource _dataSource;
    private TableLayoutPanel _finalDriveRatioTable;
    private NumericUpDown _finalDriveRatio;
    private Label label1;
    private EngineEditorView _engineEditorView;
    private PictureBox _travelDirectionPictureBox;
    /// <summary>
    /// The front and rear tire editors swap columns 1 and 5 in _imageTable depending on engine
    /// position.
    /// </summary>
    private TireEditorView _frontTireEditorView;
    private TireEditorView _rearTireEditorView;

    #endregion

    #region Public Properties
    /// <summary>
    ///     Backing bind-able property for the Data.
    /// </summary>
    public PowertrainEditorViewModel ViewModel
    {
        // The setter keeps this DataSource and powertrainEditorViewModel pointing at the same
        // object.
        private get { return (PowertrainEditorViewModel) _dataSource.DataSource; }
        set
        {
            if( powertrainEditorViewModel is not null )
            {
                // Unsubscribing the old model first stops a replaced model from still driving this
                // view's updates.
                powertrainEditorViewModel.PropertyChanged -= _OnPropertyChanged;
            }
            powertrainEditorViewModel = value;
            // Reassigning the binding source rebinds the DifferentialRatio, FinalDriveRatio and
            // TireCorrectionFactor up-downs to the new model.
            _dataSource.DataSource = value;

            // With a null value the binding source is cleared and no subscription is made.
            if( value is not null )
            {
                _engineEditorView.DataContext = value.EngineEditor;
                _frontTireEditorView.DataContext = value.FrontTireEditor;
                _rearTireEditorView.DataContext = value.RearTireEditor;

                // The view model's flags are named for the other table: FinalDriveRatioVisible is
                // set where the differential ratio drives the wheels (see RoadSpeedCalculator).
                _finalDriveRatioTable.Visible = value.RearDifferentialRatioVisible;
                _rearDiffRatioTable.Visible = value.FinalDriveRatioVisible;

                // Lays out the tires for the current engine position now, because later positions
                // only arrive through EnginePosition change events.
                _UpdateEngineVies( value.EnginePosition );
                // Subscribed last, so no handler runs while the new model is only partly wired.
                value.PropertyChanged += _OnPropertyChanged;
            }
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    ///     attempts, if able, to load information relevant to this user control.
    /// </summary>
    public void LoadXml( XmlNode aSection)
    {
        // SelectNodes("Car") matches child elements named Car; only the first is read, and with
        // none the powertrain is left unchanged.
        XmlNodeList vehicleNodeList = aSection.SelectNodes("Car");
        if (vehicleNodeList is not null && vehicleNodeList.Count > 0)
        {
            // Reads into the existing powertrain object, so the bindings on the view model stay in
            // place.
            ViewModel.Powertrain.ReadXml(vehicleNodeList[0] as XmlElement, ViewModel.TireCorrectionLookup);
        }
    }

    /// <summary>
    ///     Saves the .Powertrain to a string, so the anlysis can be redone in the future.
    /// </summary>
    public void SaveXml( XmlWriter aWriter)
    {
        // Writes the same powertrain object that LoadXml fills.
        ViewModel.Powertrain.WriteXml( aWriter);
    }

    /// <summary>
    ///     Getting the wizard stages.
    /// </summary>
    public IEnumerable<BaseStep> GetWizardStages(Action<NVHTab> aMoveToTab, ITachController controller)
    {
        // store it for cleanup
        tachController = controller;

        // register for changes
        tachController.AddTachInputChangedListener(this);

        // engine information
        var engineInformation = new EngineInformationStageView(ViewModel.EngineEditor);
        // The stage's MoveToTab event goes straight to the caller's callback.
        engineInformation.MoveToTab += aMoveToTab;
        tsWizardStages.Add(engineInformation);

        // drivetrain information
        tsWizardStages.Add(new DrivetrainInformationStage(ViewModel.EngineSummary));

        // differential
        tsWizardStages.Add(new DifferentialStageView(ViewModel.VibrationSummary));

        // gearing
        var gearing = new GearingStageView(ViewModel.PowertrainSummary);
        // Only the gearing stage registers with the tach controller; DisposeWizardStages
        // unregisters it through the stored tachController.
        gearing.RegisterTachListener(tachController);
        tsWizardStages.Add(gearing);

        // tires
        var tires = new TireStageView(ViewModel.TireSummary);
        tires.MoveToTab += aMoveToTab;
        tsWizardStages.Add(tires);

        // Stages come back in the order engine, drivetrain, differential, gearing, tires, and the
        // returned list is the stored one, so the caller holds the same instances
        // DisposeWizardStages later disposes.
        return tsWizardStages;
    }


    /// <summary>
    ///     Method is supposed to dispose everything from GetWizardStages
    /// </summary>
    public void DisposeWizardStages()
    {
        if( tsWizardStages is not null )
        {
            foreach( var stage in tsWizardStages )
            {
                // The gearing stage is unregistered from the tach controller before it is
                // disposed.
                if( tachController is not null && stage is GearingStageView)
                {
                    (stage as GearingStageView)?.UnregisterTachListener(tachController);
                }
                stage.Dispose();
            }
        }
        // Drops the list so the disposed stages are no longer referenced.
        tsWizardStages = null!;
    }

    /// <summary>
    ///     Applies the selected power-train to the one being edited.
    /// </summary>
    public void SelectPowertrain(IPowertrain aPowertrain)
    {
        // Delegates to the view model; the view model instance and its PropertyChanged
        // subscription stay the same.
        ViewModel.CopyPowertrain( aPowertrain);
    }

    /// <inheritdoc />
    public void SetVciCommunicationsHandler( VciCommunicationHandler aCommunicationsHandler )
    {
        // Moves this listener from the old handler to the new one; the null-conditional calls
        // allow either handler to be null.
        vciCommunicationsHandler?.RemoveVciStatusListener(this);  
        vciCommunicationsHandler = aCommunicationsHandler;
        vciCommunicationsHandler?.AddVciStatusListener(this);

        // Enabled only while a handler exists; VciStateMachineStateChanged narrows this further
        // once the VCI connects.
        _configurePidsButton.Enabled = vciCommunicationsHandler is not null;
        // Clearing the handler cancels and disposes an open PID pop-up, which was created against
        // the old handler.
        if( vciCommunicationsHandler is null && _obdIIControllerPids is not null )
        {
            _obdIIControllerPids.Cancel();
            _obdIIControllerPids.Dispose();
        }
    }
    /// <summary>
    ///     Called when the tach input type changes
    /// </summary>
    public void OnTachInputChanged( TachInputTypes aTachInputTypes )
    {
        // Reached through the tach listener registered in GetWizardStages.
        ViewModel.TachInputType = aTachInputTypes;
    }

    public void VciStateMachineStateChanged( VciStateMachineState aState )
    {
        // Only the Connected state updates the button; other states leave it as it is.
        if( aState == VciStateMachineState.Connected )
        {
            _configurePidsButton.Enabled = vciCommunicationsHandler.SupportsCustomPids;
        }
    }
    #endregion

   

    #region Private Methods
    /// <summary>
    ///     Enables/disables vibrations depends on the number of cylinders
    /// </summary>
    /// <param name="vibrations">The <see cref="Vibration" /> list to update.</param>
    /// <param name="aEngineConfiguration">The engine configuration (I, V, etc)</param>
    /// <param name="engineCylinders">The number of engine cylinders</param>
    private static void _UpdateVibrationsVisibility(
        IEnumerable<Vibration> vibrations,
        EngineConfiguration aEngineConfiguration,
        int engineCylinders )
    {
        // Wheel and propshaft vibrations get Enabled set from their order, while engine-speed
        // vibrations get Enabled set to true when their order matches one of the listed values.
        foreach ( var vibration in vibrations )
        {
            //WheelVibration
            if ( vibration is WheelVibration )
            {
                // Orders up to and including 3 are enabled: 3.0 is on, 3.5 is off.
                vibration.Enabled = vibration.Order <= 3.0f;
                continue;
            }

            // PropshaftVibration
            if ( vibration is PropshaftVibration )
            {
                // Strict limit: 2.0 is on, 3.0 is off.
                vibration.Enabled = vibration.Order < 3.0f;
                continue;
            }

            //EngineVibration
            if ( vibration is EngineSpeedVibration )
            {
                // Half the cylinder count as a float: 4 cylinders give 2.0, 6 give 3.0, 5 give
                // 2.5. It is compared together with 1.0 and 0.5 through Equals(object, object),
                // which boxes the floats and matches exact values only.
                var median = engineCylinders / 2.0f;

                //Whatever the number of cylinders, those orders are available right now
                if ( Equals( vibration.Order, median ) || Equals( vibration.Order, 1.0f ) || Equals( vibration.Order, 0.5f ) )
                {
                    vibration.Enabled = true;
                }

                // Engines that are not V-configured stop here with just the three orders above.
                if ( aEngineConfiguration != EngineConfiguration.VConfiguration )
                {
                    continue;
                }

                //Extra firing order for V8 engines
                if ( engineCylinders == 8 && Equals( vibration.Order, 2.0f ) ) //0.5, 1, 2, 4
                {
                    // For a V8 the median is already 4, so this adds 2.0, giving 0.5, 1, 2 and 4.
                    vibration.Enabled = true;
                }
                //Extra firing order for V6 engines
                else if ( engineCylinders == 6 && ( Equals( vibration.Order, 2.0f ) || Equals( vibration.Order, 1.5f ) ) )   // 0.5, 1, 1.5, 2
                {
                    // For a V6 the median is 3, so this adds 1.5 and 2.0.
                    vibration.Enabled = true;
                }
            }
        }
    }


    /// <summary>
    /// Shows the OBDII pop-up.
    /// </summary>
    /// <param name="sender">The event/object that invoked us.</param>
    /// <param name="e">The event args associated with the event.</param>
    private void _OpenCustomPidsCaller( object sender, EventArgs e )
    {
        // The analyser is looked up from this control and used only after the user confirms the
        // pop-up.
        var analyser = VibrationAnalyser.FindVibrationAnalyzerInstance(this);
        _obdIIControllerPids = new ObdiiControllerPopUp(vciCommunicationsHandler);
        // Only a Yes result counts as acceptance; any other result skips straight to disposal.
        if ( DialogResult.Yes == _obdIIControllerPids.ShowDialog() )
        {
            //If there are any changes in the custom pids and the user is capturing data
            if ( _obdIIControllerPids.CapturingListChanged && analyser.HasData )
            {
                //Ask the user if s/he wants to clear all the captured data
                if ( VibrationAnalyser.WarnUserThatChangingASettingWillClearData( this ) )
                {
                    // Captured data is reset only after the user agrees that the setting change
                    // may clear it.
                    analyser.ResetButton();
                }
                else //Otherwise, cancel
                {
                    // If the user declines, the captured data is kept and the pop-up's changes are
                    // cancelled.
                    _obdIIControllerPids.Cancel();
                }
            }
        }
        // The pop-up is disposed and cleared on every path, so SetVciCommunicationsHandler does
        // not act on a dialog that has already closed.
        _obdIIControllerPids.Dispose();
        _obdIIControllerPids = null;
    }

    /// <summary>
    ///     displays the correct radio button on driveTypes changed
    /// </summary>
    private void _OnTransmissionDriveTypeChanged( TransmissionDriveType aType)
    {
        // Checking one of the four buttons, which all sit in tableLayoutPanel1, unchecks the
        // others and raises CheckedChanged, which writes the type back to the view model through
        // _DriveType_CheckedChanged.
        switch ( aType )
        {

            case TransmissionDriveType.FrontWheelDrive:
                _fwd.Checked = true;
                break;
            case TransmissionDriveType.RearWheelDrive:
                _rwd.Checked = true;
                break;
            case TransmissionDriveType.AllWheelDrive:
                _awd.Checked = true;
                break;
            case TransmissionDriveType.FourWheelDrive:
                _4wd.Checked = true;
                break;
            default:
                // An unrecognised enum value is only logged, and the radio buttons stay as they
                // were.
                Tracer.WriteLine( TraceLevel.Error, String.Format( "Unable to process this type of transmission: {0}", ViewModel.TransmissionDriveType ), true );
                break;
        }
    }

    /// <summary>
    ///     Listens to a change to the powertrain, then updates the UI visibility of certain components.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">the event args with the Name of the property that changed.</param>
    private void _OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Property names are matched as literal strings, so renaming a model property stops its
        // case from running without any error.
        switch (e.PropertyName)
        {
            case "TransmissionDriveType":
                _OnTransmissionDriveTypeChanged(ViewModel.TransmissionDriveType);
                // The image depends on both drive type and engine position, so both cases rebuild
                // it.
                _imageTable.BackgroundImage = ViewModel.TransmissionDriveType.GetImage(ViewModel.EnginePosition);
                break;

            case "RearDifferentialRatioVisible":
                _finalDriveRatioTable.Visible = ViewModel.RearDifferentialRatioVisible;
                break;

            case "FinalDriveRatioVisible":
                _rearDiffRatioTable.Visible = ViewModel.FinalDriveRatioVisible;
                break;
            case "EnginePosition":
                _UpdateEngineVies( ViewModel.EnginePosition );
                _imageTable.BackgroundImage = ViewModel.TransmissionDriveType.GetImage( ViewModel.EnginePosition);
                break;
        }

        // Runs after every property change, including names not listed above, so edits to the
        // engine configuration or cylinder count also re-evaluate the vibrations.
        _UpdateVibrationsVisibility(vibrationController.AllVibrations(), ViewModel.Powertrain.Engine.Configuration, ViewModel.Powertrain.Engine.CylinderCount);
    }
    #region UI Updaing... method(s).


    /// <summary>
    /// figures out if our image should be flipped left to right, or right to left
    /// </summary>
    private  void _UpdateEngineVies(EnginePosition auEnginePosition)
    {
        // Layout is suspended so the column, anchor and alignment changes are applied in one pass.
        SuspendLayout();
        // The icon's visibility is read from the feature flag again on each call.
        _travelDirectionPictureBox.Visible = FeaturesLookup.GetInstance().GetFeatureBool( "EnableEnginePosition", true);

        // Front engine: the front tire goes in column 1, anchored and aligned left, and the rear
        // tire goes in column 5 on the right.
        if( auEnginePosition == EnginePosition.Front )
        {
            _travelDirectionPictureBox.Image = Resources.FrontTravelDirectionIcon;

            _imageTable.SetColumn( _frontTireEditorView, 1 );
            _frontTireEditorView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomLeft;

            _imageTable.SetColumn( _rearTireEditorView, 5 );
            _rearTireEditorView.Anchor = AnchorStyles.Right;
            _rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;
        }
        else
        {
            // Any position other than Front is mirrored: the front tire moves to column 5 and the
            // rear tire to column 1.
            _travelDirectionPictureBox.Image = Resources.RearTravelDirectionIcon;

            _imageTable.SetColumn( _frontTireEditorView, 5 );
            _frontTireEditorView.Anchor = AnchorStyles.Right;
            _frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;

            _imageTable.SetColumn( _rearTireEditorView, 1 );
            _rearTireEditorView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        }
        PerformLayout();
        ResumeLayout();
    }
    #endregion


    #region UI Change Methods

    /// <summary>
    ///     Evented when any of the transmission radio boxes are checked
    /// </summary>
    /// <param name="sender">radio box</param>
    /// <param name="e">blank</param>
    private void _DriveType_CheckedChanged( object sender, EventArgs e )
    {
        var button  = sender as RadioButton;

        if( button != null )
        {
            // CheckedChanged fires for both the button losing its check and the one gaining it;
            // only the checked one writes to the model.
            if( button.Checked )
            {
                ViewModel.TransmissionDriveType = (TransmissionDriveType) button.Tag;
            }
        }

    }

    /// <summary>
    ///     displays the advanced dialog
    /// </summary>
    /// <param name="sender">blank</param>
    /// <param name="e">blank</param>
    private void _Advanced_Click( object sender, EventArgs e )
    {
        // The pop-up edits new objects built from the current transmission and pulley values; the
        // model's own objects are changed only through CopyFrom after OK.
        var newTransmission = new Transmission( ViewModel.Powertrain.Transmission);
        var newPulleyValues = new PulleyValues( ViewModel.Powertrain.Engine.PulleyValues);
        // The using declaration disposes the pop-up when the method returns.
        using var bdp = new BasicDatabasePopup(  newTransmission, newPulleyValues);

        if ( DialogResult.OK == bdp.ShowDialog(this) )
        {
            ViewModel.Powertrain.Transmission.CopyFrom( newTransmission);
            ViewModel.Powertrain.Engine.PulleyValues.CopyFrom( newPulleyValues);
        }
    }
    #endregion
     #endregion

    #region Disposal

    /// <summary>
    ///     standard dispose
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            // components owns the designer-created error provider, binding source and group box.
            components?.Dispose();
        }

        base.Dispose( disposing );
    }

    /// <summary>
    ///     Does any clean up needed
    /// </summary>
    /// <param name="sender">the object that called this function</param>
    /// <param name="e">Blank</param>
    private void _OnDispose( object sender, EventArgs e)
    {
        // Also clears the field, so a later ViewModel assignment does not unsubscribe again.
        if(powertrainEditorViewModel is not null)
        {
            powertrainEditorViewModel.PropertyChanged -= _OnPropertyChanged;
            powertrainEditorViewModel = null;
        }
    }
    #endregion

    #region Component Designer generated code

    /// <summary>
    ///     Lays out the controls of the view.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager( typeof( PowertrainEditorView ) );
        errorProvider = new ErrorProvider( components );
        groupBoxCarTransmission = new GroupBoxDoubleBuffered( components );
        tableLayoutPanel2 = new TableLayoutPanel();
        _imageTable = new TableLayoutPanel();
        _engineEditorView = new EngineEditorView();
        _rearTireEditorView = new TireEditorView();
        _rearDiffRatioTable = new TableLayoutPanel();
        _rearDiffRatio = new NumericUpDown();
        _dataSource = new BindingSource( components );
        label7 = new Label();
        _finalDriveRatioTable = new TableLayoutPanel();
        _finalDriveRatio = new NumericUpDown();
        label1 = new Label();
        _travelDirectionPictureBox = new PictureBox();
        _frontTireEditorView = new TireEditorView();
        tableLayoutPanel1 = new TableLayoutPanel();
        _fwd = new RadioButton();
        _rwd = new RadioButton();
        _awd = new RadioButton();
        _4wd = new RadioButton();
        _numericUpDownTyreCorr = new NumericUpDown();
        label3 = new Label();
        tableLayoutPanel4 = new TableLayoutPanel();
        _advanded = new Button();
        _configurePidsButton = new Button();
        ( (ISupportInitialize) errorProvider ).BeginInit();
        groupBoxCarTransmission.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        _imageTable.SuspendLayout();
        _rearDiffRatioTable.SuspendLayout();
        ( (ISupportInitialize) _rearDiffRatio ).BeginInit();
        ( (ISupportInitialize) _dataSource ).BeginInit();
        _finalDriveRatioTable.SuspendLayout();
        ( (ISupportInitialize) _finalDriveRatio ).BeginInit();
        ( (ISupportInitialize) _travelDirectionPictureBox ).BeginInit();
        tableLayoutPanel1.SuspendLayout();
        ( (ISupportInitialize) _numericUpDownTyreCorr ).BeginInit();
        tableLayoutPanel4.SuspendLayout();
        SuspendLayout();
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // groupBoxCarTransmission
        // 
        groupBoxCarTransmission.Controls.Add( tableLayoutPanel2 );
        resources.ApplyResources( groupBoxCarTransmission, "groupBoxCarTransmission" );
        groupBoxCarTransmission.Name = "groupBoxCarTransmission";
        groupBoxCarTransmission.TabStop = false;
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources( tableLayoutPanel2, "tableLayoutPanel2" );
        tableLayoutPanel2.Controls.Add( _imageTable, 1, 2 );
        tableLayoutPanel2.Controls.Add( tableLayoutPanel1, 1, 0 );
        tableLayoutPanel2.Controls.Add( _numericUpDownTyreCorr, 3, 3 );
        tableLayoutPanel2.Controls.Add( label3, 2, 3 );
        tableLayoutPanel2.Controls.Add( tableLayoutPanel4, 3, 0 );
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // _imageTable
        // 
        _imageTable.BackgroundImage = Resources.RwdIcon;
        resources.ApplyResources( _imageTable, "_imageTable" );
        tableLayoutPanel2.SetColumnSpan( _imageTable, 3 );
        _imageTable.Controls.Add( _engineEditorView, 0, 0 );
        _imageTable.Controls.Add( _rearTireEditorView, 5, 1 );
        _imageTable.Controls.Add( _rearDiffRatioTable, 4, 0 );
        _imageTable.Controls.Add( _finalDriveRatioTable, 0, 1 );
        _imageTable.Controls.Add( _travelDirectionPictureBox, 3, 1 );
        _imageTable.Controls.Add( _frontTireEditorView, 1, 1 );
        _imageTable.Name = "_imageTable";
        // 
        // _engineEditorView
        // 
        _engineEditorView.BackColor = System.Drawing.Color.Transparent;
        _imageTable.SetColumnSpan( _engineEditorView, 4 );
        resources.ApplyResources( _engineEditorView, "_engineEditorView" );
        _engineEditorView.Name = "_engineEditorView";
        _engineEditorView.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // _rearTireEditorView
        // 
        resources.ApplyResources( _rearTireEditorView, "_rearTireEditorView" );
        _rearTireEditorView.BackColor = System.Drawing.Color.Transparent;
        _rearTireEditorView.IsRear = true;
        _rearTireEditorView.Name = "_rearTireEditorView";
        _rearTireEditorView.ReadOnly = false;
        _rearTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomRight;
        // 
        // _rearDiffRatioTable
        // 
        resources.ApplyResources( _rearDiffRatioTable, "_rearDiffRatioTable" );
        _rearDiffRatioTable.BackColor = System.Drawing.Color.Transparent;
        _imageTable.SetColumnSpan( _rearDiffRatioTable, 2 );
        _rearDiffRatioTable.Controls.Add( _rearDiffRatio, 0, 1 );
        _rearDiffRatioTable.Controls.Add( label7, 0, 0 );
        _rearDiffRatioTable.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
        _rearDiffRatioTable.Name = "_rearDiffRatioTable";
        // 
        // _rearDiffRatio
        // 
        _rearDiffRatio.DataBindings.Add( new Binding( "Value", _dataSource, "DifferentialRatio", true ) );
        _rearDiffRatio.DecimalPlaces = 2;
        resources.ApplyResources( _rearDiffRatio, "_rearDiffRatio" );
        _rearDiffRatio.Name = "_rearDiffRatio";
        // 
        // _dataSource
        // 
        _dataSource.DataSource = typeof( PowertrainEditorViewModel );
        // 
        // label7
        // 
        resources.ApplyResources( label7, "label7" );
        label7.BackColor = System.Drawing.Color.Transparent;
        label7.Name = "label7";
        // 
        // _finalDriveRatioTable
        // 
        resources.ApplyResources( _finalDriveRatioTable, "_finalDriveRatioTable" );
        _finalDriveRatioTable.BackColor = System.Drawing.Color.Transparent;
        _finalDriveRatioTable.Controls.Add( _finalDriveRatio, 0, 1 );
        _finalDriveRatioTable.Controls.Add( label1, 0, 0 );
        _finalDriveRatioTable.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
        _finalDriveRatioTable.Name = "_finalDriveRatioTable";
        // 
        // _finalDriveRatio
        // 
        _finalDriveRatio.DataBindings.Add( new Binding( "Value", _dataSource, "FinalDriveRatio", true ) );
        _finalDriveRatio.DecimalPlaces = 2;
        resources.ApplyResources( _finalDriveRatio, "_finalDriveRatio" );
        _finalDriveRatio.Name = "_finalDriveRatio";
        // 
        // label1
        // 
        resources.ApplyResources( label1, "label1" );
        label1.BackColor = System.Drawing.Color.Transparent;
        label1.Name = "label1";
        // 
        // _travelDirectionPictureBox
        // 
        _travelDirectionPictureBox.BackColor = System.Drawing.Color.Transparent;
        _imageTable.SetColumnSpan( _travelDirectionPictureBox, 2 );
        _travelDirectionPictureBox.Image = Resources.FrontTravelDirectionIcon;
        resources.ApplyResources( _travelDirectionPictureBox, "_travelDirectionPictureBox" );
        _travelDirectionPictureBox.Name = "_travelDirectionPictureBox";
        _travelDirectionPictureBox.TabStop = false;
        // 
        // _frontTireEditorView
        // 
        resources.ApplyResources( _frontTireEditorView, "_frontTireEditorView" );
        _frontTireEditorView.BackColor = System.Drawing.Color.Transparent;
        _frontTireEditorView.IsRear = false;
        _frontTireEditorView.Name = "_frontTireEditorView";
        _frontTireEditorView.ReadOnly = false;
        _frontTireEditorView.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources( tableLayoutPanel1, "tableLayoutPanel1" );
        tableLayoutPanel2.SetColumnSpan( tableLayoutPanel1, 2 );
        tableLayoutPanel1.Controls.Add( _fwd, 0, 0 );
        tableLayoutPanel1.Controls.Add( _rwd, 1, 0 );
        tableLayoutPanel1.Controls.Add( _awd, 2, 0 );
        tableLayoutPanel1.Controls.Add( _4wd, 3, 0 );
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // _fwd
        // 
        resources.ApplyResources( _fwd, "_fwd" );
        _fwd.Name = "_fwd";
        _fwd.TabStop = true;
        _fwd.Tag = TransmissionDriveType.FrontWheelDrive;
        _fwd.UseVisualStyleBackColor = true;
        _fwd.CheckedChanged += _DriveType_CheckedChanged;
        // 
        // _rwd
        // 
        resources.ApplyResources( _rwd, "_rwd" );
        _rwd.Name = "_rwd";
        _rwd.TabStop = true;
        _rwd.Tag = TransmissionDriveType.RearWheelDrive;
        _rwd.UseVisualStyleBackColor = true;
        _rwd.CheckedChanged += _DriveType_CheckedChanged;
        // 
        // _awd
        // 
        resources.ApplyResources( _awd, "_awd" );
        _awd.Name = "_awd";
        _awd.TabStop = true;
        _awd.Tag = TransmissionDriveType.AllWheelDrive;
        _awd.UseVisualStyleBackColor = true;
        _awd.CheckedChanged += _DriveType_CheckedChanged;
        // 
        // _4wd
        // 
        resources.ApplyResources( _4wd, "_4wd" );
        _4wd.Name = "_4wd";
        _4wd.TabStop = true;
        _4wd.Tag = TransmissionDriveType.FourWheelDrive;
        _4wd.UseVisualStyleBackColor = true;
        _4wd.CheckedChanged += _DriveType_CheckedChanged;
        // 
        // _numericUpDownTyreCorr
        // 
        resources.ApplyResources( _numericUpDownTyreCorr, "_numericUpDownTyreCorr" );
        _numericUpDownTyreCorr.DataBindings.Add( new Binding( "Value", _dataSource, "TireCorrectionFactor", true ) );
        _numericUpDownTyreCorr.DecimalPlaces = 3;
        _numericUpDownTyreCorr.Increment = new decimal( new int[] { 1, 0, 0, 131072 } );
        _numericUpDownTyreCorr.Maximum = new decimal( new int[] { 15, 0, 0, 65536 } );
        _numericUpDownTyreCorr.Minimum = new decimal( new int[] { 5, 0, 0, 65536 } );
        _numericUpDownTyreCorr.Name = "_numericUpDownTyreCorr";
        _numericUpDownTyreCorr.Value = new decimal( new int[] { 96, 0, 0, 131072 } );
        // 
        // label3
        // 
        resources.ApplyResources( label3, "label3" );
        label3.Name = "label3";
        // 
        // tableLayoutPanel4
        // 
        resources.ApplyResources( tableLayoutPanel4, "tableLayoutPanel4" );
        tableLayoutPanel4.Controls.Add( _advanded, 0, 0 );
        tableLayoutPanel4.Controls.Add( _configurePidsButton, 1, 0 );
        tableLayoutPanel4.Name = "tableLayoutPanel4";
        // 
        // _advanded
        // 
        resources.ApplyResources( _advanded, "btnAdvanced" );
        _advanded.Name = "btnAdvanced";
        _advanded.UseVisualStyleBackColor = true;
        _advanded.Click += _Advanced_Click;
        // 
        // _configurePidsButton
        // 
        resources.ApplyResources( _configurePidsButton, "ConfigurePidsButton" );
        _configurePidsButton.Name = "ConfigurePidsButton";
        _configurePidsButton.UseVisualStyleBackColor = true;
        _configurePidsButton.Click += _OpenCustomPidsCaller;
        // 
        // PowertrainEditorView
        // 
        resources.ApplyResources( this, "$this" );
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add( groupBoxCarTransmission );
        Name = "PowertrainEditorView";
        ( (ISupportInitialize) errorProvider ).EndInit();
        groupBoxCarTransmission.ResumeLayout( false );
        tableLayoutPanel2.ResumeLayout( false );
        tableLayoutPanel2.PerformLayout();
        _imageTable.ResumeLayout( false );
        _imageTable.PerformLayout();
        _rearDiffRatioTable.ResumeLayout( false );
        _rearDiffRatioTable.PerformLayout();
        ( (ISupportInitialize) _rearDiffRatio ).EndInit();
        ( (ISupportInitialize) _dataSource ).EndInit();
        _finalDriveRatioTable.ResumeLayout( false );
        _finalDriveRatioTable.PerformLayout();
        ( (ISupportInitialize) _finalDriveRatio ).EndInit();
        ( (ISupportInitialize) _travelDirectionPictureBox ).EndInit();
        tableLayoutPanel1.ResumeLayout( false );
        tableLayoutPanel1.PerformLayout();
        ( (ISupportInitialize) _numericUpDownTyreCorr ).EndInit();
        tableLayoutPanel4.ResumeLayout( false );
        tableLayoutPanel4.PerformLayout();
        ResumeLayout( false );
    }

    #endregion
}
