/*
 * Checks how RP1210 driver information is found. Rp1210DriverInformationLocator reads the master
 * file's APIImplementations list, leaves out a listed vendor whose dll is missing, and parses the
 * vendor, device and protocol sections of the rest. Ini reads single keys. The constructor writes
 * the files into a new temporary folder and sets VELBEBEX_WINDIR to it before each test. Dispose
 * deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using RP1210.DriverLocation;
using Xunit;

namespace RP1210.Tests
{
    /// <summary>
    /// The RP1210 master file and a vendor file, read the way VciDetector reads them: from the
    /// Windows folder, which the kernel32 stand-in takes from VELBEBEX_WINDIR.
    /// </summary>
    public class VendorIniFilesTests : IDisposable
    {
        private readonly string windowsFolder;

        public VendorIniFilesTests()
        {
            // A unique folder per test instance, so tests never share files.
            windowsFolder = Path.Combine(Path.GetTempPath(), "rp1210-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(windowsFolder);
            Environment.SetEnvironmentVariable("VELBEBEX_WINDIR", windowsFolder);

            // The master file lists two vendors: SIMJ1939, fully described and with a dll, and
            // NODLL, which has no dll.
            File.WriteAllText(Path.Combine(windowsFolder, "RP121032.ini"),
                "; vendors installed on this machine\r\n" +
                "[RP1210Support]\r\n" +
                "APIImplementations=SIMJ1939,NODLL\r\n");
            // Device 1 describes itself as "Sim Link, USB", which is split at the comma into
            // description and port. Section 2 holds ID 7 rather than 2. J1939 names only device 1,
            // while J1708 names devices 1 and 7.
            File.WriteAllText(Path.Combine(windowsFolder, "SIMJ1939.ini"),
                "[VendorInformation]\r\n" +
                "Name=Sim Vendor J1939 Link\r\n" +
                "Version=2.1.0.4\r\n" +
                "AutoDetectCapable=yes\r\n" +
                "CANFormatsSupported=4,5\r\n" +
                "Devices=1,2\r\n" +
                "Protocols=1,2\r\n" +
                "[DeviceInformation1]\r\n" +
                "DeviceID=1\r\n" +
                "DeviceDescription=Sim Link, USB\r\n" +
                "DeviceName=SIMUSB\r\n" +
                "[DeviceInformation2]\r\n" +
                "DeviceID=7\r\n" +
                "DeviceDescription=Sim Link Serial\r\n" +
                "[ProtocolInformation1]\r\n" +
                "ProtocolString=J1939\r\n" +
                "ProtocolDescription=SAE J1939 Protocol\r\n" +
                "ProtocolSpeed=250, 500\r\n" +
                "Devices=1\r\n" +
                "[ProtocolInformation2]\r\n" +
                "ProtocolString=J1708\r\n" +
                "ProtocolDescription=SAE J1708 Protocol\r\n" +
                "Devices=1,7\r\n");
            // An empty file is enough for FindVendorFiles to report the driver.
            File.WriteAllText(Path.Combine(windowsFolder, "SIMJ1939.dll"), string.Empty);
            // Listed and described, but its driver is not installed.
            File.WriteAllText(Path.Combine(windowsFolder, "NODLL.ini"), "[VendorInformation]\r\nName=No Driver\r\n");
        }

        public void Dispose()
        {
            // The recursive delete removes the written files along with the folder.
            Directory.Delete(windowsFolder, true);
        }

        [Fact]
        public void FindVendorFiles_ReadsVendorDeviceAndProtocolInformation()
        {
            var vendorFiles = Rp1210DriverInformationLocator.FindVendorFiles();

            // NODLL is listed but dropped, which leaves a single vendor.
            var vendor = Assert.Single(vendorFiles);
            Assert.Equal(Path.Combine(windowsFolder, "SIMJ1939.dll"), vendor.DriverDllFilename);
            var information = vendor.VendorInformation;
            Assert.Equal("Sim Vendor J1939 Link", information.Name);
            Assert.Equal("2.1.0.4", information.Version);
            Assert.True(information.AutoDetectCapable);
            // CANFormatsSupported "4,5" is parsed into integers.
            Assert.Equal(new[] { 4, 5 }, information.CanFormatsSupported);

            var device = information.Devices[0];
            Assert.Equal(1, device.DeviceId);
            Assert.Equal("Sim Link", device.DeviceDescription);
            Assert.Equal("USB", device.DeviceDescriptionPort);
            Assert.True(device.DeviceIdMatchesIdInIniSection);
            Assert.True(device.SupportsJ1939Protocol);

            var j1939 = information.Protocols.Single(p => p.ProtocolString == "J1939");
            Assert.Equal("SAE J1939 Protocol", j1939.ProtocolDescription);
            Assert.Equal(new[] { "250", "500" }, j1939.AvailableSpeeds);
            // The protocol's device list holds the same device instance, not a copy.
            Assert.Same(device, Assert.Single(j1939.AssociatedDevices));
        }

        [Fact]
        public void FindVendorFiles_MarksDevicesTheDetectorMustSkip()
        {
            var information = Rp1210DriverInformationLocator.FindVendorFiles().Single().VendorInformation;

            // Section 2 holds device ID 7, and only the J1708 protocol names it.
            var serial = information.Devices[1];
            Assert.Equal(7, serial.DeviceId);
            // Section number 2 and DeviceID 7 differ, so the mismatch is flagged.
            Assert.False(serial.DeviceIdMatchesIdInIniSection);
            Assert.False(serial.SupportsJ1939Protocol);
            var j1708 = information.Protocols.Single(p => p.ProtocolString == "J1708");
            Assert.Equal(new[] { information.Devices[0], serial }, j1708.AssociatedDevices);
        }

        [Fact]
        public void Ini_ReadsKeysWrittenWithSpacesAroundTheEqualsSign()
        {
            var path = Path.Combine(windowsFolder, "SPACED.ini");
            File.WriteAllText(path, "[VendorInformation]\r\nName = Spaced Vendor\r\nDevices = 1\r\n");

            var ini = new Ini(path);

            // Spaces on either side of '=' are trimmed from both key and value.
            Assert.Equal("Spaced Vendor", ini.GetValue("Name", "VendorInformation"));
            Assert.Equal("1", ini.GetValue("Devices", "VendorInformation"));
        }

        [Fact]
        public void FindVendorFiles_WithoutMasterFile_FindsNothing()
        {
            File.Delete(Path.Combine(windowsFolder, "RP121032.ini"));

            // With the master file gone, the result is an empty list rather than an error.
            Assert.Empty(Rp1210DriverInformationLocator.FindVendorFiles());
        }
    }
}
