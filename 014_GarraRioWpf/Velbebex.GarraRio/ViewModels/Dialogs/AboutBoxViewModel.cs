using Velbebex.Common.DalDefinitions;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Driver = Velbebex.Drivers.PS4000A;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The details the about box shows of the unit the scope uses, read from the unit's driver when the box
    /// opens. A driver that does not give the hardware details (USB version, calibration date, hardware
    /// version) leaves <see cref="HasExtendedInfo"/> false.
    /// </summary>
    public sealed partial class AboutBoxViewModel : ViewModelBase
    {
        public AboutBoxViewModel(DeviceController controller)
        {
            var device = controller.Device;
            Connected = device != null && controller.ScopeModel.State != DeviceInstanceState.Missing;
            if (!Connected)
            {
                return;
            }

            var information = device.Information;
            DeviceModel = information.DisplayName;
            SerialNumber = information.Batch + "/" + information.Serial;
            DriverVersion = Read(device, InfoType.DriverVersion);
            USBVersion = Read(device, InfoType.UsbVersion);
            CalibrationDate = Read(device, InfoType.CalDate);
            HardwareVersion = Read(device, InfoType.HardwareVersion);
            HasExtendedInfo = USBVersion != null || CalibrationDate != null || HardwareVersion != null;
            IsUSBPort = true;
            FirmwareVersion = string.Empty;
        }

        /// <summary>
        /// Whether the scope has a unit that answers.
        /// </summary>
        public bool Connected { get; }

        public string DeviceModel { get; }

        public string SerialNumber { get; }

        public string DriverVersion { get; }

        public bool HasExtendedInfo { get; }

        /// <summary>
        /// The units reach the program over USB.
        /// </summary>
        public bool IsUSBPort { get; }

        public string USBVersion { get; }

        public string Port { get; }

        public string CalibrationDate { get; }

        public string HardwareVersion { get; }

        public string FirmwareVersion { get; }

        public string FpgaVersion { get; }

        public string FpgaVersion2 { get; }

        public string FrontPanelFirmwareVersion { get; }

        private static string Read(Velbebex.Devices.PS4000A device, InfoType info)
        {
            return Driver.GetUnitInfo(device.Handle, out string text, info) == StandardDriverStatusCode.Ok ? text : null;
        }
    }
}
