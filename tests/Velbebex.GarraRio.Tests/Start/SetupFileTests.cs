using System;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Xunit;

namespace Velbebex.GarraRio.Tests.Start
{
    /// <summary>
    /// The start's file arguments: a setup file, named on the command line (App.InitialiseCommon's
    /// FileHandling.OpenFiles) or handed over by a second launch (App.HandleSecondInstance), is imported into the
    /// scope's settings, not opened as a capture.
    /// </summary>
    public class SetupFileTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose() => _folder.Dispose();

        [Fact]
        public void ASetupFileIsImportedIntoTheScope()
        {
            var setup = _folder.File("setup.pssettings");
            var saved = new DeviceController();
            saved.ScopeModel.Channels[1].Range = 20;
            var manager = new SaveFileManager();
            manager.SetWaveform(new WaveformItem(saved.ScopeModel.GetSettings(), 1));
            manager.Save(setup, new FileSaveOptions());
            Assert.True(ImportSetupHelper.IsImportSetupFile(setup));

            var commandLine = new DeviceController();
            Reactive.SaveLoad.FileHandling.OpenFiles(new[] { setup }, null, commandLine.ScopeModel);
            Assert.Equal(20, commandLine.ScopeModel.Channels[1].Range);
            Assert.Null(commandLine.ScopeModel.Waveform);

            Bootstrap.PreRun();
            var running = Bootstrap.CreateDeviceController();
            ImportSetupHelper.OpenAndImportSetupSettings(setup);
            Assert.Equal(20, running.ScopeModel.Channels[1].Range);
        }
    }
}
