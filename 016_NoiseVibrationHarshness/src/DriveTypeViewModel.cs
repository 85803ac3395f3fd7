/*
 * Lets the view choose how the transmission is driven: the constructor caches the powertrain's
 * transmission, and the generated command writes the chosen drive type straight onto that shared
 * transmission object.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

internal partial class DriveTypeViewModel : ObservableObject
{
    private readonly ITransmission _transmission;

    public DriveTypeViewModel(IPowertrain powertrain)
    {
        _transmission = powertrain.Transmission;
    }

    public DriveTypeViewModel(IServiceProvider serviceProvider) :
        this(serviceProvider.GetRequiredService<IPowertrain>())
    { }

    [RelayCommand]
    private void SetDriveType(TransmissionDriveType driveType)
    {
        _transmission.DriveType = driveType;
    }
}
