/*
 * Top-level view model for the powertrain editor. It builds the engine, tire and summary child
 * view models over one shared powertrain and exposes transmission values and visibility flags to
 * the view. Differential ratio, final drive ratio and drive type are mirrored both ways: generated
 * hooks write them to the transmission, and TransmissionChanged copies them back. Engine position
 * is read from the engine, and the road-speed setting only refreshes a visibility flag. Dispose
 * removes the three handlers the constructor adds and leaves the child view models alone.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.VibrationSettings;
using System;

internal sealed partial class PowertrainEditorViewModel : ObservableObject, IDisposable
{
	private readonly IPowertrain powertrain;

	private readonly IVibrationSettings vibrationSettings;

	[ObservableProperty]
	private double differentialRatio;

	[ObservableProperty]
	private double finalDriveRatio;

	/// <summary>
	/// The drive type decides which tire's correction is shown, so the factor is refreshed with it.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor("TireCorrectionFactor")]
	[NotifyPropertyChangedFor("RearDifferentialRatioVisible")]
	[NotifyPropertyChangedFor("FinalDriveRatio")]
	[NotifyPropertyChangedFor("FinalDriveRatioVisible")]
	private TransmissionDriveType transmissionDriveType;

	[ObservableProperty]
	[NotifyPropertyChangedFor("FinalDriveRatio")]
	[NotifyPropertyChangedFor("FinalDriveRatioVisible")]
	[NotifyPropertyChangedFor("RearDifferentialRatioVisible")]
	private TachInputTypes tachInputType;

	[ObservableProperty]
	[NotifyPropertyChangedFor("RearDifferentialRatioVisible")]
	[NotifyPropertyChangedFor("FinalDriveRatioVisible")]
	private EnginePosition enginePosition;

	private readonly EngineEditorViewModel engineEditor;

	private readonly TireLinkViewModel tireSummary;

	private readonly TireEditorViewModel frontTireEditor;

	private readonly TireEditorViewModel rearTireEditor;

	private readonly DriveTypeViewModel engineSummary;

	private readonly TransmissionRatiosViewModel vibrationSummary;

	private readonly GearboxViewModel powertrainSummary;

	/// <summary>
	/// GetRequiredService throws if the powertrain or vibration settings are not registered with
	/// the provider.
	/// </summary>
	internal PowertrainEditorViewModel(IServiceProvider serviceProvider)
		: this(ServiceProviderServiceExtensions.GetRequiredService<IPowertrain>(serviceProvider), ServiceProviderServiceExtensions.GetRequiredService<IVibrationSettings>(serviceProvider))
	{
	}

	internal PowertrainEditorViewModel(IPowertrain powertrain, IVibrationSettings vibrationSettings)
	{
		this.powertrain = powertrain;
		this.vibrationSettings = vibrationSettings;
		this.vibrationSettings.CalculateRoadSpeedChanged += new EventHandler(OnCalculateRoadSpeedChanged);
		this.engineEditor = new EngineEditorViewModel(this.powertrain);
		this.frontTireEditor = new TireEditorViewModel(this.powertrain, this.vibrationSettings.TireCorrectionFactorLookup, false);
		this.rearTireEditor = new TireEditorViewModel(this.powertrain, this.vibrationSettings.TireCorrectionFactorLookup, true);
		// Built after both tire editors, because the FrontTireEditor and RearTireEditor properties
		// return those fields.
		this.tireSummary = new TireLinkViewModel(this.powertrain, this.FrontTireEditor, this.RearTireEditor);
		this.vibrationSummary = new TransmissionRatiosViewModel(this.powertrain, this.vibrationSettings);
		this.engineSummary = new DriveTypeViewModel(this.powertrain);
		this.powertrainSummary = new GearboxViewModel(this.powertrain, this.vibrationSettings);
		// Runs before subscribing, so EnginePosition starts at the engine's position and the
		// transmission values start at the transmission's values.
		OnEngineChanged(this, EventArgs.Empty);
		OnTransmissionChanged(this, EventArgs.Empty);
		powertrain.Transmission.TransmissionChanged += new EventHandler(OnTransmissionChanged);
		powertrain.Engine.EngineChanged += new EventHandler(OnEngineChanged);
	}
	/// <summary>
	/// Do not use this, this will become private eventually. Accessing this model from the view violates
	/// MVVM.
	/// </summary>
	[Obsolete("Do not use this, this will become private eventually. Accessing this model from the view violates MVVM.")]
	public IPowertrain Powertrain => powertrain;

	public EngineEditorViewModel EngineEditor => engineEditor;

	public TireLinkViewModel TireSummary => tireSummary;

	public TireEditorViewModel FrontTireEditor => frontTireEditor;

	public TireEditorViewModel RearTireEditor => rearTireEditor;

	public DriveTypeViewModel EngineSummary => engineSummary;

	public TransmissionRatiosViewModel VibrationSummary => vibrationSummary;

	public GearboxViewModel PowertrainSummary => powertrainSummary;

	public TireCorrectionFactorsLookup TireCorrectionLookup => vibrationSettings.TireCorrectionFactorLookup;

	public bool FinalDriveRatioVisible
	{
		get
		{
			// Example: a front engine with rear-wheel drive shows the ratio, while a front engine
			// with front-wheel drive hides it. A non-front engine with rear-wheel drive also hides
			// it.
			return (EnginePosition == EnginePosition.Front && TransmissionDriveType != TransmissionDriveType.FrontWheelDrive)
				|| (EnginePosition != EnginePosition.Front && TransmissionDriveType != TransmissionDriveType.RearWheelDrive);
		}
	}

	/// <summary>
	/// CalculateRoadSpeed is not an observable field here, so OnCalculateRoadSpeedChanged raises
	/// the change for this flag.
	/// </summary>
	public bool RearDifferentialRatioVisible => TransmissionDriveType != TransmissionDriveType.RearWheelDrive && (vibrationSettings.CalculateRoadSpeed || TachInputType.DoesNotUseVehicleCommunicationInterface());

	public decimal TireCorrectionFactor
	{
		get
		{
			// Uses the rear tire whenever the rear wheels are driven and the front tire otherwise;
			// the setter makes the same choice.
			if (!TransmissionDriveType.RearWheelsAreDriven())
			{
				return (decimal)powertrain.FrontTire.TireCorrection;
			}
			return (decimal)powertrain.RearTire.TireCorrection;
		}
		set
		{
			if (TransmissionDriveType.RearWheelsAreDriven())
			{
				// Only a different value is written, but the notification is raised either way, so
				// the view re-reads the value after every set.
				if (powertrain.RearTire.TireCorrection != (double)value)
				{
					powertrain.RearTire.TireCorrection = (double)value;
				}
			}
			else if (powertrain.FrontTire.TireCorrection != (double)value)
			{
				powertrain.FrontTire.TireCorrection = (double)value;
			}
			OnPropertyChanged("TireCorrectionFactor");
		}
	}

	public void Dispose()
	{
		// A new delegate still removes the one added earlier, because delegates compare equal by
		// target and method.
		powertrain.Transmission.TransmissionChanged -= new EventHandler(OnTransmissionChanged);
		powertrain.Engine.EngineChanged -= new EventHandler(OnEngineChanged);
		vibrationSettings.CalculateRoadSpeedChanged -= new EventHandler(OnCalculateRoadSpeedChanged);
	}

	public void CopyPowertrain(IPowertrain source)
	{
		// Works on the existing powertrain object, so the child view models and handlers keep
		// pointing at the same instance.
		powertrain.CopyFrom(source);
	}

	private void OnEngineChanged(object sender, EventArgs e)
	{
		EnginePosition = powertrain.Engine.Position;
	}
	private void OnTransmissionChanged(object sender, EventArgs e)
	{
		// Each assignment that changes a value runs its generated hook, which writes the same
		// value back to the transmission.
		TransmissionDriveType = powertrain.Transmission.DriveType;
		DifferentialRatio = powertrain.Transmission.DifferentialRatio;
		FinalDriveRatio = powertrain.Transmission.FinalDriveRatio1to4;
	}

	partial void OnDifferentialRatioChanged(double value)
	{
		powertrain.Transmission.DifferentialRatio = value;
	}
	partial void OnFinalDriveRatioChanged(double value)
	{
		powertrain.Transmission.FinalDriveRatio1to4 = value;
	}
	partial void OnTransmissionDriveTypeChanged(TransmissionDriveType value)
	{
		powertrain.Transmission.DriveType = value;
	}
	private void OnCalculateRoadSpeedChanged(object? sender, EventArgs e)
	{
		OnPropertyChanged(nameof(RearDifferentialRatioVisible));
	}
}
