using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.Helpers.Files;
using Velbebex.ViewModels.ReferenceWaveforms;
using Xunit;

namespace Velbebex.GarraRio.Tests.ReferenceWaveforms
{
    public class ReferenceWaveformsTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void AChannelCopiedAsAReference_IsShownAndSavedWithTheFile()
        {
            var controller = new DeviceController();
            var references = new ReferenceWaveformAddSectionViewModel(controller);
            var sine = TestWaveforms.Sine(200, 50, 1);
            controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(sine, TestWaveforms.Trapezoid(200, 100, 2)));

            references.Sources.Single(source => source.Channel == "A").AddCommand.Execute(null);
            var reference = references.References.Single();
            reference.Scale = 2;
            reference.Offset = 0.5;
            reference.Delay = 1e-3;
            Assert.True(reference.Visible);
            Assert.Equal(2 * sine[10] + 0.5, reference.Reference.ValueAt(10));
            Assert.Equal(10e-6 + 1e-3, reference.Reference.TimeAt(10), 12);

            controller.Reactive.Saver.Save(_folder.File("references.pssx"), new FileSaveOptions { FileType = GarraRioFileType.Pssx, AttachReferenceChannels = true });
            var header = new FileHeaderReader();
            using (var stream = File.OpenRead(_folder.File("references.pssx")))
                header.Read(stream);
            Assert.True(header.Settings.GetBool("ContainsReferences", false));

            var opened = new DeviceController();
            var openedReferences = new ReferenceWaveformAddSectionViewModel(opened);
            var fileType = GarraRioFileType.NoType;
            Assert.True(opened.ScopeModel.ProgressiveScopeFileModel.LoadFilterFromLegacyOrSingleFileFormat(LoadFileSettings.CreateFromProgress(_folder.File("references.pssx"), true), ref fileType, true));
            var loaded = openedReferences.References.Single();
            Assert.Equal(("A ref 1", "A", 2.0, 0.5, 1e-3), (loaded.Name, loaded.Source, loaded.Scale, loaded.Offset, loaded.Delay));
            Assert.Equal(sine, loaded.Reference.Samples);

            // A new capture on the device keeps the references shown.
            opened.ScopeModel.AddBuffer(TestWaveforms.Buffer(sine));
            Assert.Same(loaded.Reference, opened.ScopeModel.Waveform.References.Single());
        }
    }
}
