/*
 * PID numbers whose meaning depends on the mode: 0x01 and 0x02 are the Mode 9 VIN PIDs.
 */
namespace Velbebex.Automotive.OBD
{
    public enum ObdiiPid : byte
    {
        /// <summary>
        /// Each support PID answers with a bitmap of the next 32 PIDs.
        /// </summary>
        Pids01To20Supported = 0x00,
        Pids21To40Supported = 0x20,
        Pids41To60Supported = 0x40,
        Pids61To80Supported = 0x60,
        Pids81ToA0Supported = 0x80,
        PidsA1ToC0Supported = 0xA0,
        PidsC1ToE0Supported = 0xC0,
        PidsE1ToFfSupported = 0xE0,
        LastPidSupportCheckingPid = PidsE1ToFfSupported,
        VinMessageCount = 0x01,
        Vin = 0x02,
        EngineRpm = 0x0C,
        VehicleSpeed = 0x0D,
        MassAirFlowSensor = 0x10,
    }
}
