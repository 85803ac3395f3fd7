namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
    /// <summary>
    /// A listing of available sensor numbers
    /// </summary>
    public enum SensorNumbers { ThreeAxisAccelerometer, Microphone, IEPEMicrophone, SingleAxisAccelerometer, IEPEAccelerometer }
    /// <summary>
    /// The setup of the sensors being used.
    /// </summary>
    public enum SensorSetup { Single, ThreeAxis, Multiple, ThreeAxisPlusSingle }
}
