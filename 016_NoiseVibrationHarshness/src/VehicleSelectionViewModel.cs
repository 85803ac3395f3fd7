using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.ViewModels.Wizard;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;

/// <summary>
/// Provides the ability to edit the basic components of a vehicle.
/// </summary>

internal partial class VehicleSelectionViewModel : ObservableObject
{
    /// <summary>
    /// The three injected models are shared objects; selection changes overwrite the shared
    /// powertrain in place rather than replacing it.
    /// </summary>
    private readonly PowertrainCollection _powertrainCollection;
    private readonly IPowertrain _powertrain;
    private readonly IVibrationSettings _vibrationSettings;

    private readonly ObservableCollection<string> _makes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _models = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _modelCodes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _engineCodes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _transmissionCodes = new ObservableCollection<string>();
    private readonly ModelEngineTransmissionComparer _powertrainComparer = new ModelEngineTransmissionComparer();


    #region Non-property values

    /// <summary>
    /// Gets the vehicle information stage view model.
    /// </summary>
    
    public VehicleInformationStageViewModel VehicleInformation { get; }

    /// <summary>
    /// Gets the gearbox editor view model.
    /// </summary>
    /// <value>The gearbox editor view model.</value>

    public GearboxViewModel EngineEditor { get; }

    /// <summary>
    /// Gets the tire editor view model.
    /// </summary>
    /// <value>The tire editor view model.</value>
    
    public TireLinkViewModel TireEditors { get; }

    /// <summary>
    /// Gets the list of declared vehicle makes.
    /// </summary>
    
    public ReadOnlyObservableCollection<string> Makes { get; }

    /// <summary>
    /// Gets the list of declared vehicle models.
    /// </summary>
    
    public ReadOnlyObservableCollection<string> Models { get; }

    /// <summary>
    /// Gets the list of declared vehicle model codes.
    /// </summary>
    
    public ReadOnlyObservableCollection<string> ModelCodes { get; }

    /// <summary>
    /// Gets the list of declared vehicle engine codes.
    /// </summary>
    
    public ReadOnlyObservableCollection<string> EngineCodes { get; }

    /// <summary>
    /// Gets the list of declared vehicle transmission codes.
    /// </summary>
    
    public ReadOnlyObservableCollection<string> TransmissionCodes { get; }

    /// <summary>
    /// Gets the transmission gear count.
    /// </summary>
    /// <value>The transmission gear count.</value>
    
    public int GearCount
    {
        get { return _powertrain.Transmission.GearCount; }
    }

    /// <summary>
    /// Gets the engine configuration.
    /// </summary>
    /// <value>The engine configuration.</value>
    
    public string EngineConfiguration
    {
        get { return _powertrain.Engine.Configuration.GetLocalizedString(); }
    }

    /// <summary>
    /// Gets the transmission drive control type.
    /// </summary>
    /// <value>The transmission drive control type.</value>
    
    public string TransmissionDriveType
    {
        get { return _powertrain.Transmission.DriveType.GetLocalizedString(); }
    }

    /// <summary>
    /// Gets the type of the transmission gear.
    /// </summary>
    /// <value>The type of the transmission gear.</value>
    
    public string TransmissionGearType
    {
        get { return _powertrain.Transmission.GearType.ToString(); }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleSelectionViewModel"/> class from a service provider.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>

    internal VehicleSelectionViewModel(IServiceProvider serviceProvider)
        : this(serviceProvider.GetRequiredService<PowertrainCollection>(), serviceProvider.GetRequiredService<IPowertrain>(), serviceProvider.GetRequiredService<IVibrationSettings>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleSelectionViewModel"/> class.
    /// </summary>
    /// <param name="powertrainCollection">The powertrain collection.</param>
    /// <param name="powertrain">The powertrain.</param>
    /// <param name="vibrationSettings">The vibration settings.</param>

    internal VehicleSelectionViewModel(PowertrainCollection powertrainCollection, IPowertrain powertrain, IVibrationSettings vibrationSettings)
    {
        // Fields must be set before the editors are built, because each editor reads the same
        // powertrain and settings.
        _powertrainCollection = powertrainCollection;
        _powertrain = powertrain;
        _vibrationSettings = vibrationSettings;

        VehicleInformation = new VehicleInformationStageViewModel(_powertrainCollection, _powertrain, _vibrationSettings);

        EngineEditor = new GearboxViewModel(_powertrain, _vibrationSettings) { IsFinalDriveEditable = false, IsVisible = false, IsGearRatioEditable = false };
        // Front and rear tire editors share one powertrain and correction lookup; the final flag
        // distinguishes the two.
        TireEditors = new TireLinkViewModel(_powertrain, new TireEditorViewModel(_powertrain, TireCorrectionFactors, false), new TireEditorViewModel(_powertrain, TireCorrectionFactors, true));

        Makes = new ReadOnlyObservableCollection<string>(_makes);
        Models = new ReadOnlyObservableCollection<string>(_models);
        ModelCodes = new ReadOnlyObservableCollection<string>(_modelCodes);
        EngineCodes = new ReadOnlyObservableCollection<string>(_engineCodes);
        TransmissionCodes = new ReadOnlyObservableCollection<string>(_transmissionCodes);

        // These handlers run once by hand to copy the current powertrain into the bound properties
        // before any event is subscribed, so the view starts in step with the model.
        TransmissionChanged(this, EventArgs.Empty);
        PowertrainChanged(this, EventArgs.Empty);
        TireChanged(this, EventArgs.Empty);
        // ModelChanged sets SelectedMake while Makes is still empty; the cascade in the make
        // handler then reads Models[0] and throws if the collection returns no models for that
        // make.
        ModelChanged(this, EventArgs.Empty);
        PulleyValuesMeasurementChanged(this, EventArgs.Empty);

        // Subscribing after the initial sync means the sync itself cannot re-enter through these
        // events.
        _powertrain.Model.ModelChanged += ModelChanged;
        _powertrain.Engine.EngineChanged += PowertrainChanged;
        _powertrain.Engine.PulleyValues.PulleyValuesChanged += PulleyValuesMeasurementChanged;
        _powertrain.Transmission.TransmissionChanged += TransmissionChanged;
        _powertrain.TireChanged += TireChanged;
        // Makes is filled only after the initial sync, so the collection must hold at least one
        // make or the next line throws.
        _makes.AddRange(_powertrainCollection.GetMakes());

        // Setting the first make triggers the cascade make, model, model code, engine code,
        // transmission code, each picking the first entry of its list and finally loading the
        // matching powertrain.
        SelectedMake = Makes[0];
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets the powertrain collection.
    /// </summary>
    /// <value>The powertrain collection.</value>
    [Obsolete("Do not use this, this will become private eventually. Accessing this model from the view violates MVVM.")]
    public PowertrainCollection Powertrains
    {
        get { return _powertrainCollection; }
    }

    /// <summary>
    /// Gets the tire correction factor lookup.
    /// </summary>
    /// <value>The tire correction factor lookup.</value>
    public TireCorrectionFactorsLookup TireCorrectionFactors
    {
        get { return _vibrationSettings.TireCorrectionFactorLookup; }
    }

    /// <summary>
    /// Gets a value indicating whether [road speed warning visible].
    /// </summary>
    /// <value><c>true</c> if [road speed warning visible]; otherwise, <c>false</c>.</value>
    public bool RoadSpeedWarningVisible
    {
        get
        {
            TransmissionGearType transmissionGearType = _powertrain.Transmission.GearType;

            // The warning shows only for CVT or hybrid gearboxes, and then only when no vehicle
            // communication interface supplies the tach or road speed is being calculated.
            return (transmissionGearType == NoiseVibrationHarshness.Vibrations.TransmissionGearType.CVT || transmissionGearType == NoiseVibrationHarshness.Vibrations.TransmissionGearType.Hybrid) && (!TachInput.UsesVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed);
        }
    }
    #endregion

    #region Property changed handlers

    /// <summary>
    /// Handles selected vehicle make, model and (if necessary) code change to (potentially) change the engine and/or engine code.
    /// </summary>

    private void UpdateSelectedModel()
    {
        // All five selections must be non-empty before a lookup; during the cascade the lower
        // levels are still stale, so earlier calls fall through here.
        if (!string.IsNullOrEmpty(SelectedMake))
        {
            if (!string.IsNullOrEmpty(SelectedModel))
            {
                if (!string.IsNullOrEmpty(SelectedModelCode))
                {
                    if (!string.IsNullOrEmpty(SelectedEngineCode) && !string.IsNullOrEmpty(SelectedTransmissionCode))
                    {
                        // The model name is not compared; make plus model code identifies the
                        // entry, and the first match wins if the collection holds duplicates.
                        IPowertrain selectedPowertrain = _powertrainCollection.FirstOrDefault(CheckEquality);

                        // Copying only when the comparer sees a different powertrain stops the
                        // copy's change events from re-entering this selection chain with
                        // identical values.
                        if (selectedPowertrain != null && !_powertrainComparer.Equals(_powertrain, selectedPowertrain))
                        {
                            _powertrain.CopyFrom(selectedPowertrain);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Determines whether a powertrain matches the selected make, model code, engine code and transmission code.
    /// </summary>
    /// <param name="powertrain">The powertrain to check.</param>
    /// <returns><c>true</c> if the powertrain matches the selection; otherwise, <c>false</c>.</returns>

    private bool CheckEquality(IPowertrain powertrain)
    {
        if (powertrain.Model.Make == SelectedMake)
        {
            if (powertrain.Model.Code == SelectedModelCode)
            {
                if (powertrain.Engine.Code == SelectedEngineCode)
                {
                    return powertrain.Transmission.Code == SelectedTransmissionCode;
                }
            }
        }

        return false;
    }
    #endregion
}
