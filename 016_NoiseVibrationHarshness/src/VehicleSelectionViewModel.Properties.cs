using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex;

partial class VehicleSelectionViewModel
{
    #region Selected properties

    /// <summary>
    /// Gets or sets the selected transmission code.
    /// </summary>
    /// <value>The selected transmission code.</value>

    [ObservableProperty]
    private string? _selectedTransmissionCode;

    /// <summary>
    /// Gets or sets the selected engine code.
    /// </summary>
    /// <value>The selected engine code.</value>

    [ObservableProperty]
    private string? _selectedEngineCode;

    /// <summary>
    /// Gets or sets the selected model code.
    /// </summary>
    /// <value>The selected model code.</value>

    [ObservableProperty]
    private string? _selectedModelCode;

    /// <summary>
    /// Gets or sets the selected model.
    /// </summary>
    /// <value>The selected model.</value>

    [ObservableProperty]
    private string? _selectedModel;

    /// <summary>
    /// Gets or sets the selected make.
    /// </summary>
    /// <value>The selected make.</value>

    [ObservableProperty]
    private string? _selectedMake;
    #endregion

    /// <summary>
    /// Gets or sets the year.
    /// </summary>
    /// <value>The year.</value>

    [ObservableProperty] 
    private int _year = 2009;

    /// <summary>
    /// Gets or sets the crankshaft pulley.
    /// </summary>
    /// <value>The crankshaft pulley.</value>

    [ObservableProperty]
    private double _crankshaftPulley;

    /// <summary>
    /// Gets or sets the water pump pulley.
    /// </summary>
    /// <value>The water pump pulley.</value>

    [ObservableProperty]
    private double _waterPumpPulley;

    /// <summary>
    /// Gets or sets the alternator pulley.
    /// </summary>
    /// <value>The alternator pulley.</value>

    [ObservableProperty]
    private double _alternatorPulley;

    /// <summary>
    /// Gets or sets the power steering pump pulley.
    /// </summary>
    /// <value>The power steering pump pulley.</value>

    [ObservableProperty]
    private double _powerSteeringPumpPulley;

    /// <summary>
    /// Gets or sets the air compressor pulley.
    /// </summary>
    /// <value>The air compressor pulley.</value>
    [ObservableProperty]
    private double _airCompressorPulley;

    /// <summary>
    /// Gets or sets the cylinder count.
    /// </summary>
    /// <value>The cylinder count.</value>
    [ObservableProperty]
    private int _cylinderCount;

    /// <summary>
    /// Gets or sets the differential ratio.
    /// </summary>
    /// <value>The differential ratio.</value>
    [ObservableProperty]
    private double _differentialRatio;

    /// <summary>
    /// Gets or sets the transfer ratio.
    /// </summary>
    /// <value>The transfer ratio.</value>
    [ObservableProperty]
    private double _transferRatio;

    /// <summary>
    /// Gets or sets the final drive ratio1to4.
    /// </summary>
    /// <value>The final drive ratio1to4.</value>
    [ObservableProperty]
    private double _finalDriveRatio1To4;

    /// <summary>
    /// Gets or sets the final drive ratio5to6.
    /// </summary>
    /// <value>The final drive ratio5to6.</value>
    [ObservableProperty]
    private double _finalDriveRatio5To6;

    /// <summary>
    /// Gets or sets the pulley values measurement type.
    /// </summary>
    /// <value>The pulley values measurement type.</value>
    [ObservableProperty]
    private PulleyValuesMeasurementType _pulleyMeasurementType;

    /// <summary>
    /// Gets or sets the gear ratio1.
    /// </summary>
    /// <value>The gear ratio1.</value>
    [ObservableProperty]
    private double _gearRatio1;

    /// <summary>
    /// Gets or sets the gear ratio2.
    /// </summary>
    /// <value>The gear ratio2.</value>
    [ObservableProperty]
    private double _gearRatio2;

    /// <summary>
    /// Gets or sets the gear ratio3.
    /// </summary>
    /// <value>The gear ratio3.</value>
    [ObservableProperty]
    private double _gearRatio3;

    /// <summary>
    /// Gets or sets the gear ratio4.
    /// </summary>
    /// <value>The gear ratio4.</value>
    [ObservableProperty]
    private double _gearRatio4;

    /// <summary>
    /// Gets or sets the gear ratio5.
    /// </summary>
    /// <value>The gear ratio5.</value>
    [ObservableProperty]
    private double _gearRatio5;

    /// <summary>
    /// Gets or sets the gear ratio6.
    /// </summary>
    /// <value>The gear ratio6.</value>
    [ObservableProperty]
    private double _gearRatio6;

    /// <summary>
    /// Gets or sets the gear ratio7.
    /// </summary>
    /// <value>The gear ratio7.</value>
    [ObservableProperty]
    private double _gearRatio7;

    /// <summary>
    /// Gets or sets the gear ratio8.
    /// </summary>
    /// <value>The gear ratio8.</value>
    [ObservableProperty]
    private double _gearRatio8;

    /// <summary>
    /// Gets or sets the front tire.
    /// </summary>
    /// <value>The front tire.</value>
    [ObservableProperty]
    private Tire _frontTire;

    /// <summary>
    /// Gets or sets the rear tire.
    /// </summary>
    /// <value>The rear tire.</value>
    [ObservableProperty]
    private Tire _rearTire;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is enabled.
    /// </summary>
    /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
    [ObservableProperty]
    private bool _isEnabled = true;

    /// <summary>
    /// Gets or sets the tach input type.
    /// </summary>
    /// <value>The type of the tach input.</value>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RoadSpeedWarningVisible))]
    private NoiseVibrationHarshness.Tach.TachInputTypes _tachInput;
}
