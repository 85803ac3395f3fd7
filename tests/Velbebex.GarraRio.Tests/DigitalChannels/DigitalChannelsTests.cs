/*
 * Drives the digital channels' panel through the main window under test and checks that each
 * change made in its view models reaches the scope model. It covers building a group from picked
 * pins, reordering and removing pins, the draw style, a rejected duplicate or blank name, a port
 * threshold and deleting the group. The casts of the options panel also check which panel each
 * command shows.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Reactive.DigitalChannels;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.DigitalChannels
{
    public class DigitalChannelsTests
    {
        [Fact]
        public void AGroupTakesItsPinsInTheOrderPicked_WithTheirNames_AndTheirOrderCanChange()
        {
            using (var main = new MainWindowUnderTest())
            {
                // A port's entry opens the digital channels' panel, and a group's entry the group's (the properties
                // sheet lists them for a device with digital inputs, which 015's PS4000A is not).
                Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<DigitalChannelsViewModel>().Ports[0].ShowPanel.Execute(null);
                var digital = (DigitalChannelsViewModel)((DigitalChannelsOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options;
                var model = main.Model.Digital;

                digital.Pins[0].Name = "CLK";
                digital.Pins[10].IsPicked = true;
                // Pins are picked as 10, 0, 1, so the group takes that order; pin 0 was renamed
                // above, giving the model's names D10, CLK, D1.
                digital.Pins[0].IsPicked = true;
                digital.Pins[1].IsPicked = true;
                digital.NewGroupName = "Bus";
                digital.CreateGroup.Execute(null);

                var bus = digital.Groups.Single();
                bus.ShowOptions.Execute(null);
                Assert.Same(bus, ((DigitalGroupOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options);
                Assert.Equal(new[] { "D10", "CLK", "D1" }, model.Groups.Single().Pins.Select(pin => pin.Name));
                Assert.True(digital.Ports.All(port => port.Enabled));
                Assert.False(digital.CreateGroup.CanExecute(null));

                bus.MovePinDown.Execute(bus.Pins[0]);
                bus.RemovePin.Execute(bus.Pins[2]);
                bus.DrawStyle = DigitalGroupDrawStyle.Analog;
                // Moving D10 down gives CLK, D10, D1 (indices 0, 10, 1); removing the third, D1,
                // leaves 0 and 10.
                Assert.Equal(new[] { 0, 10 }, model.Groups[0].Pins.Select(pin => pin.Index));
                Assert.Equal(DigitalGroupDrawStyle.Analog, model.Groups[0].DrawStyle);

                // A second group may not take the first one's name, nor may the first be renamed to nothing.
                digital.Pins[5].IsPicked = true;
                digital.NewGroupName = "Bus";
                Assert.Throws<ArgumentException>(() => digital.Create());
                Assert.Throws<ArgumentException>(() => bus.Name = " ");
                // The port's threshold appears on the model's port of the same index.
                digital.Ports[1].Threshold = 3.3;
                Assert.Equal(3.3, model.Ports[1].Threshold);

                bus.Delete.Execute(null);
                Assert.Empty(model.Groups);
            }
        }
    }
}
