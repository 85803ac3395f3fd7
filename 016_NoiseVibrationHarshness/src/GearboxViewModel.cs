/*
 * Mirrors the powertrain transmission's gear layout for an editor and writes edits back to it. The
 * constructor copies the current gear type and count and raises a ratio refresh. It then
 * subscribes to transmission and gear-ratio changes, so later updates flow into the observable
 * properties. Changing GearCount grows or trims the shared ratio list, and changing the gear type
 * writes it back to the transmission.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

internal partial class GearboxViewModel : ObservableObject
{
    private readonly ITransmission _transmission;
    private readonly IVibrationSettings _vibrationSettings;

    [ObservableProperty]
    private bool _isGearRatioEditable = true;

    [ObservableProperty]
    private bool _isFinalDriveEditable = true;

    [ObservableProperty]
    private int _gearCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRoadSpeedWarningVisible))]
    private TransmissionGearType _transmissionGearType;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsVisible))]
    [NotifyPropertyChangedFor(nameof(IsRoadSpeedWarningVisible))]
    private TachInputTypes _tachInput;

    [ObservableProperty]
    private bool _isVisible = true;

    public GearboxViewModel(IServiceProvider serviceProvider) :
        this(serviceProvider.GetRequiredService<IPowertrain>(), serviceProvider.GetRequiredService<IVibrationSettings>())
    { }

    public GearboxViewModel(IPowertrain powertrain, IVibrationSettings vibrationSettings)
    {
        _transmission = powertrain.Transmission;
        _vibrationSettings = vibrationSettings;

        // Both handlers run once by hand before subscribing, so the properties start out matching
        // the transmission. Setting them here also fires the change hooks, which pad or trim the
        // ratio list to that count.
        Transmission_TransmissionChanged(this, EventArgs.Empty);
        GearRatios_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        _transmission.TransmissionChanged += Transmission_TransmissionChanged;
        _transmission.GearRatios.CollectionChanged += GearRatios_CollectionChanged;
    }

    /// <summary>
    /// True only for CVT or hybrid gearboxes, and then only when the tach input avoids the vehicle
    /// communication interface or road speed is being calculated.
    /// </summary>
    public bool IsRoadSpeedWarningVisible =>
        (TransmissionGearType == TransmissionGearType.CVT || TransmissionGearType == TransmissionGearType.Hybrid) &&
        (!TachInput.UsesVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed);

    public bool IsRoadSpeedInputAvailable =>
        TachInput.DoesNotUseVehicleCommunicationInterface() || _vibrationSettings.CalculateRoadSpeed;

    public ObservableCollection<double> GearRatios => _transmission.GearRatios;

    private void Transmission_TransmissionChanged(object? sender, EventArgs e)
    {
        TransmissionGearType = _transmission.GearType;
        GearCount = _transmission.GearCount;
    }

    private void GearRatios_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(GearRatios));
    }

    /// <summary>
    /// Appends zeros or removes from the end until the list length equals the new count. For
    /// example, going from 4 to 6 appends two zeros, and going from 6 to 4 drops the last two.
    /// </summary>
    partial void OnGearCountChanged(int value)
    {
        while (_transmission.GearRatios.Count < value)
            _transmission.GearRatios.Add(0);
        while (_transmission.GearRatios.Count > value)
            _transmission.GearRatios.RemoveAt(_transmission.GearRatios.Count - 1);
    }

    partial void OnTransmissionGearTypeChanged(TransmissionGearType value)
    {
        _transmission.GearType = value;
    }
}
