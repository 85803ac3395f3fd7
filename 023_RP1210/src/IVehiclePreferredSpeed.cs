/// <summary>
/// Exposes a preferred vehicle speed in kilometres per hour and miles per hour.
/// </summary>
internal interface IVehiclePreferredSpeed
{
    float PreferredVehicleSpeedInKph { get; }
    float PreferredVehicleSpeedInMph { get; }
}
