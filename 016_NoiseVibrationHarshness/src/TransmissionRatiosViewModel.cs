/*
 * Exposes the transmission's differential, transfer and final-drive ratios for editing and decides
 * which of them are enabled. Each generated property change writes its value straight onto the
 * shared transmission. A TransmissionChanged event refreshes the enablement flags and reloads all
 * four ratios from the transmission. The subscription is made in the constructor and removed in
 * Dispose, so the owner must dispose the instance to stop the updates.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

internal sealed partial class TransmissionRatiosViewModel :
    ObservableObject, IDisposable
{
    private readonly ITransmission _transmission;
    private readonly IVibrationSettings _vibrationSettings;

    [ObservableProperty]
    private double _differentialRatio;

    [ObservableProperty]
    private double _transferRatio;

    [ObservableProperty]
    private double _finalDriveRatio1To4;

    [ObservableProperty]
    private double _finalDriveRatio5To6;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DifferentialRatioEnabled))]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatiosEnabled))]
    [NotifyPropertyChangedFor(nameof(StageIsActive))]
    private TachInputTypes _tachInput;

    internal TransmissionRatiosViewModel(IServiceProvider serviceProvider) :
        this(serviceProvider.GetRequiredService<IPowertrain>(), serviceProvider.GetRequiredService<IVibrationSettings>())
    { }

    internal TransmissionRatiosViewModel(IPowertrain powertrain, IVibrationSettings vibrationSettings)
    {
        _transmission = powertrain.Transmission;
        _vibrationSettings = vibrationSettings;

        _transmission.TransmissionChanged += OnTransmissionChanged;
    }

    /// <summary>
    /// Requires driven front wheels plus either a tach input that avoids the vehicle communication
    /// interface or road-speed calculation.
    /// </summary>
    public bool DifferentialRatioEnabled =>
        _transmission.DriveType.FrontWheelsAreDriven() &&
        (TachInput.DoesNotUseVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed);

    public bool FinalDriveRatiosEnabled =>
        _transmission.DriveType.FrontWheelsAreDriven() &&
        (TachInput.DoesNotUseVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed);

    /// <summary>
    /// Unlike the two flags above, this one is an OR: four-wheel drive alone is enough, and so is
    /// the tach or road-speed condition alone.
    /// </summary>
    public bool StageIsActive =>
        _transmission.DriveType == TransmissionDriveType.FourWheelDrive ||
        (TachInput.DoesNotUseVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed);

    public void Dispose()
    {
        _transmission.TransmissionChanged -= OnTransmissionChanged;
    }

    /// <summary>
    /// The flags read the transmission's drive type, which only TachInput changes would otherwise
    /// re-announce, so they are raised again here.
    /// </summary>
    private void OnTransmissionChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(StageIsActive));
        OnPropertyChanged(nameof(DifferentialRatioEnabled));

        OnPropertyChanged(nameof(FinalDriveRatiosEnabled));

        //  Refreshes the values when the transmission changes.
        DifferentialRatio = _transmission.DifferentialRatio;
        // Each assignment fires its own change hook, which writes the value back onto the
        // transmission it was just read from.
        TransferRatio = _transmission.TransferRatio;
        FinalDriveRatio1To4 = _transmission.FinalDriveRatio1to4;
        FinalDriveRatio5To6 = _transmission.FinalDriveRatio5to6;
    }

    partial void OnDifferentialRatioChanged(double value)
    {
        _transmission.DifferentialRatio = value;
    }

    partial void OnTransferRatioChanged(double value)
    {
        _transmission.TransferRatio = value;
    }

    partial void OnFinalDriveRatio1To4Changed(double value)
    {
        _transmission.FinalDriveRatio1to4 = value;
    }

    partial void OnFinalDriveRatio5To6Changed(double value)
    {
        _transmission.FinalDriveRatio5to6 = value;
    }
}
