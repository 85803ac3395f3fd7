namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Selects the text a driver's GetUnitInfo returns; the values are the native ones (029's
    /// VelbebexInfo).
    /// </summary>
    public enum InfoType : uint
    {
        DriverVersion = 0x00000000,
        UsbVersion = 0x00000001,
        HardwareVersion = 0x00000002,
        VariantInfo = 0x00000003,
        BatchAndSerial = 0x00000004,
        CalDate = 0x00000005,
        KernelVersion = 0x00000006,

        /// <summary>
        /// The maker's driver version: the same query as DriverVersion.
        /// </summary>
        VelbebexDriverVersion = DriverVersion
    }
}
