/*
 * Tests serial decoding through its view models. Decoders are found among the plug-ins in the
 * test's output folder and set up in the wizard. They decode the capture the scope model holds
 * into tables that can be filtered, sorted, limited to the time rulers and exported. Captures are
 * built from bit strings by Line and Buffer, using UART, CAN, LIN, I2C and SPI frames from the
 * plug-in tests' helpers. Some tests go through the main window and its Serial Decoding tool;
 * others build the wizard on a bare scope model. The Tables store stands in for the table views'
 * backends, keeping the rows each table was last given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleFen.Table;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Common.Types;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Xunit;
using Velbebex.GarraRio.ProtocolDecoderPlugins.Tests;
using static Velbebex.GarraRio.ProtocolDecoderPlugins.Tests.Frames;

namespace Velbebex.GarraRio.Tests.SerialDecoding
{
    /// <summary>
    /// Serial decoding through its view models: a decoder chosen among the plug-ins in the output folder, set up
    /// in the wizard the Serial Decoding tool opens, decodes the capture the scope model shows into its table.
    /// </summary>
    public class SerialDecodingTests : IDisposable
    {
        /// <summary>0.2 µs a sample: 100 samples a bit at 50 000 baud, 10 at CAN's 500 kbit/s.</summary>
        private const double Interval = 0.2e-6;

        /// <summary>
        /// Shared with the bare wizards and, through the IoC registration in MainWindow, with the
        /// main window's, so Backend reads the rows either one handed over.
        /// </summary>
        private readonly Tables _tables = new Tables();
        private readonly TempFolder _folder = new TempFolder();

        /// <summary>
        /// xUnit builds a new instance for each test, so the fundamental types are registered
        /// before every test.
        /// </summary>
        public SerialDecodingTests()
        {
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void TheSerialDecodingTool_OpensTheWizard_WhoseDecodersTableEachCaptureThatArrives_ThroughTheirFilters()
        {
            // UART runs at 100 samples a bit, between 3.3 V and 0 V. CAN runs at 10 samples a bit,
            // 2.5 V recessive and 3.5 V dominant, as on CAN High. The three CAN frames are a
            // standard data frame, an extended data frame and a remote frame.
            var uart = Line(UartFrame('H') + "11" + UartFrame('i') + "11" + UartFrame('!') + "11", 100, 3.3, 0);
            var can = Line(CanFrame(0x123, false, false, new byte[] { 0xDE, 0xAD }) + CanFrame(0x12345678, true, false, new byte[] { 0x01 })
                           + CanFrame(0x456, false, true, new byte[0]), 10, 2.5, 3.5);
            using (var main = MainWindow("A", "B"))
            {
                var wizard = PressTheTool(main);
                var configuration = Choose(wizard, "RS232/UART");
                Assert.Equal("A", configuration.Inputs.Single().Source);
                // 1.5 V lies between the UART line's 0 V and 3.3 V levels.
                configuration.Inputs[0].Threshold = 1.5;
                Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value = 50000;
                wizard.Finish.Execute(null);
                configuration = Choose(wizard, "CAN High");
                configuration.Inputs[0].DataSources.Single(source => source.Name == "B").Choose.Execute(null);
                wizard.Finish.Execute(null);
                var uartTable = wizard.Tables[0];
                // The table exists as soon as Finish is pressed but stays empty until a buffer
                // arrives.
                Assert.Empty(uartTable.Rows);

                // Buffer pads the shorter of the two lines with its last level, so both channels
                // have the same length.
                main.Model.AddBuffer(Buffer(uart, can));

                Assert.Equal(new[] { "Start time (s)", "Packet", "Start Bit", "Data bytes", "Parity Bits", "Stop Bits", "Error" }, uartTable.Fields.Fields.Select(field => field.Name));
                // 0x48, 0x69 and 0x21 are the ASCII codes of H, i and !.
                Assert.Equal(new[] { "0x48", "0x69", "0x21" }, Cells(uartTable, "Data bytes"));
                // What the table's view shows: the rows its backend has.
                Assert.Equal(uartTable.Rows, _tables.Backend(uartTable.MemberId).Rows);
                // With ASCII display, the query is compared with the text as shown, so "i" leaves
                // out the second row.
                uartTable.DisplayType = "ASCII";
                AddFilter(uartTable, "Data bytes", ComparisonKind.NotEqual, "i");
                Assert.Equal(new[] { "H", "!" }, Cells(uartTable, "Data bytes"));

                var canTable = wizard.Tables[1];
                Assert.Equal(new[] { "Data", "Extended Data", "Remote" }, Cells(canTable, "Packet"));
                // An extended frame's ID cell shows its 11-bit base part, 0x12345678 shifted right
                // by 18, which is 0x48D. Greater than 0x400 keeps it and 0x456 and drops 0x123.
                AddFilter(canTable, "ID", ComparisonKind.GreaterThan, "0x400");
                Assert.Equal(new[] { "Extended Data", "Remote" }, Cells(canTable, "Packet"));
                Assert.Equal(new[] { "0x48D", "0x456" }, Cells(canTable, "ID"));
            }
        }

        [Fact]
        public void ADecodersAdvancedSetting_ChangesTheResultAsThePluginSays()
        {
            // Parity bits that are even parity for 0x41 (two ones) and not for 0x43 (three) on A; a LIN frame whose
            // checksum is the enhanced sum on B, at 20 000 baud (250 samples a bit); an I2C read from 0x50 on C and D.
            var uart = Line(UartFrame(0x41, "0") + "11" + UartFrame(0x43, "0") + "11", 100, 3.3, 0);
            var lin = Line(LinFrame(0x10, new byte[] { 0x12, 0x34 }), 250, 12, 0);
            var i2c = new I2cBus().Start().Bits("1010000" + "1" + "0").Bits(Wave.Bits(0x3C, 8) + "1").Stop().Wave;
            var wizard = Wizard(ScopeShowing(uart, lin, i2c.Samples(0), i2c.Samples(1)));

            foreach (string parity in new[] { "Even", "Odd" })
            {
                var configuration = Choose(wizard, "RS232/UART");
                Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value = 50000;
                Option<IntegerAdvancedOptionViewModel>(configuration, "Parity bits").Value = 1;
                Option<ShortEnumAdvancedOptionViewModel>(configuration, "Parity").SelectedChoice = parity;
                wizard.Finish.Execute(null);
            }

            foreach (string checksum in new[] { null, "Classic - Data Only" })
            {
                var configuration = Choose(wizard, "LIN");
                configuration.Inputs[0].Source = "B";
                Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value = 20000;
                if (checksum != null)
                    Option<ShortEnumAdvancedOptionViewModel>(configuration, "Checksum").SelectedChoice = checksum;
                wizard.Finish.Execute(null);
            }

            foreach (string addresses in new[] { null, "7 Bit Address" })
            {
                var configuration = Choose(wizard, "I2C");
                configuration.Inputs[0].Source = "C";
                configuration.Inputs[1].Source = "D";
                if (addresses != null)
                    Option<ShortEnumAdvancedOptionViewModel>(configuration, "Display Address as").SelectedChoice = addresses;
                wizard.Finish.Execute(null);
            }

            // Tables follow the order set up: two UART (even, odd parity), two LIN (default,
            // classic checksum), two I2C (default, 7-bit address display). With parity bits of 0,
            // even parity fails only for 0x43 and odd only for 0x41.
            Assert.Equal(new[] { "", "Error: Even Parity" }, Cells(wizard.Tables[0], "Error"));
            Assert.Equal(new[] { "Error: Odd Parity", "" }, Cells(wizard.Tables[1], "Error"));
            // The LIN frame passes with the default checksum and fails with the classic, data-only
            // one.
            Assert.Equal(new[] { "" }, Cells(wizard.Tables[2], "Error"));
            Assert.StartsWith("Error: Checksum", Cells(wizard.Tables[3], "Error").Single());
            // The address byte is the seven address bits followed by the read bit, 1010000 then 1,
            // which is 0xA1; shown as a 7-bit address it is 0x50.
            Assert.Equal("0xA1", Cells(wizard.Tables[4], "Address").First());
            Assert.Equal("0x50", Cells(wizard.Tables[5], "Address").First());
        }

        [Fact]
        public void ADecoderSetUpSavedAsATemplate_OpensAgainFromTheTemplateDialog_SetUpAlike()
        {
            // RS232 levels on B: a 1 is the low level, so the decoder is inverted; even parity, one parity bit.
            var rs232 = Line(UartFrame(0x41, "0") + "11" + UartFrame(0x43, "0") + "11", 100, -5, 5);
            var path = _folder.File("rs232" + SerialDecoderSettings.TemplateExtension);
            using (var main = MainWindow())
            {
                var configuration = Choose(PressTheTool(main), "RS232/UART");
                configuration.Inputs[0].Source = "B";
                configuration.Inputs[0].Threshold = 0;
                Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value = 50000;
                Option<BoolAdvancedOptionViewModel>(configuration, "Invert").Value = true;
                Option<IntegerAdvancedOptionViewModel>(configuration, "Parity bits").Value = 1;
                Option<ShortEnumAdvancedOptionViewModel>(configuration, "Parity").SelectedChoice = "Even";
                // SaveTemplate writes the wizard's current setup without Finish being pressed.
                main.ViewModel.SerialDecoding.SaveTemplate(path);

                main.Restart();
                var opened = PressTheTool(main);
                main.Dialogs.User = DialogServiceStandIn.Picks(path);
                opened.OpenTemplateFile.Execute(null);
                Assert.IsType<OpenTemplateFileDialogViewModel>(Assert.Single(main.Dialogs.Shown));
                configuration = opened.Configuration;
                Assert.Equal("RS232/UART", opened.Decoders.SelectedDecoder.Name);
                Assert.Equal("B", configuration.Inputs[0].Source);
                Assert.Equal(0, configuration.Inputs[0].Threshold);
                Assert.Equal(50000, Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value);
                Assert.True(Option<BoolAdvancedOptionViewModel>(configuration, "Invert").Value);
                Assert.Equal(1, Option<IntegerAdvancedOptionViewModel>(configuration, "Parity bits").Value);
                Assert.Equal("Even", Option<ShortEnumAdvancedOptionViewModel>(configuration, "Parity").SelectedChoice);
                opened.Finish.Execute(null);
                // Channel A is a flat line at 0 V, so the RS232 frames land on B. There a 1 is -5
                // V, which the inverted decoder, with its threshold at 0, reads correctly.
                main.Model.AddBuffer(Buffer(Line("1", 100, 0, 0), rs232));
                Assert.Equal(new[] { "0x41", "0x43" }, Cells(opened.Tables[0], "Data bytes"));
                Assert.Equal(new[] { "", "Error: Even Parity" }, Cells(opened.Tables[0], "Error"));
            }
        }

        [Fact]
        public void ATableWhoseChannelIsNotInTheCapture_ShowsNoPacketsAndSaysWhy()
        {
            using (var main = MainWindow("A"))
            {
                var wizard = PressTheTool(main);
                var configuration = Choose(wizard, "RS232/UART");
                // Only enabled channels are offered as sources, here A alone.
                Assert.Equal(new[] { "A" }, configuration.Inputs[0].DataSources.Select(source => source.Name));
                wizard.Finish.Execute(null);
                // A turned off: the next capture holds B alone.
                main.Model.AddBuffer(new WaveformBuffer(Interval, 0, new[] { new ChannelSamples("B", "V", Line(UartFrame('H'), 100, 3.3, 0)) }));
                // The table keeps a single row carrying the reason instead of decoded packets.
                Assert.Equal(new[] { "Channel A is not in the capture." }, Cells(wizard.Tables[0], "Error"));
                Assert.Equal(new[] { "" }, Cells(wizard.Tables[0], "Data bytes"));
            }
        }

        [Fact]
        public void ASpiDecoder_SamplesOnTheClockEdgeChosen()
        {
            // Data A, clock B, chip select C: 0xA5's bits are on the data line at each rising clock edge, 0x3C's at each falling one.
            var spi = new Wave(Interval).Hold(4, 0, 0, 3.3).Hold(2, 0, 0, 0);
            foreach (var bit in Wave.Bits(0xA5, 8).Zip(Wave.Bits(0x3C, 8), (rising, falling) => new[] { rising, falling }))
                spi.Hold(2, bit[0] == '1' ? 3.3 : 0, 0, 0).Hold(2, bit[1] == '1' ? 3.3 : 0, 3.3, 0);
            spi.Hold(2, 0, 0, 0).Hold(4, 0, 0, 3.3);
            using (var main = MainWindow("A", "B", "C"))
            {
                var wizard = PressTheTool(main);
                // The two SPI decoders differ only in the sampling edge, so the same capture reads
                // as two different bytes.
                foreach (string edge in new[] { "Rising", "Falling" })
                {
                    var configuration = Choose(wizard, "SPI");
                    configuration.Inputs[2].Source = "C";
                    Option<ShortEnumAdvancedOptionViewModel>(configuration, "Clock sampling edge").SelectedChoice = edge;
                    wizard.Finish.Execute(null);
                }

                main.Model.AddBuffer(Buffer(spi.Samples(0), spi.Samples(1), spi.Samples(2)));
                Assert.Equal(new[] { "0xA5" }, Cells(wizard.Tables[0], "Data bytes"));
                Assert.Equal(new[] { "0x3C" }, Cells(wizard.Tables[1], "Data bytes"));
            }
        }

        [Fact]
        public void WithItsChoiceOn_ATableDecodesBetweenTheTimeRulers()
        {
            using (var main = MainWindow("A"))
            {
                var wizard = PressTheTool(main);
                Option<BaudRateAdvancedOptionViewModel>(Choose(wizard, "RS232/UART"), "Baud rate").Value = 50000;
                wizard.Finish.Execute(null);
                main.Model.AddBuffer(Buffer(Line(UartFrame('H') + "11" + UartFrame('i') + "11" + UartFrame('!') + "11", 100, 3.3, 0)));
                // A character every 240 µs from 40 µs: the rulers hold the second.
                main.ViewModel.MainViewportGrid.SelectedGraph.Rulers.Set(RulerKind.Time, null, 400e-6, 200e-6);
                wizard.Tables[0].BetweenTimeRulers = true;
                Assert.Equal(new[] { "0x69" }, Cells(wizard.Tables[0], "Data bytes"));
            }
        }

        [Fact]
        public void TheDataBitsTypedInTheirCalculatorBox_ReachTheDecoder()
        {
            using (var main = MainWindow("A"))
            {
                var wizard = PressTheTool(main);
                var configuration = Choose(wizard, "RS232/UART");
                Option<BaudRateAdvancedOptionViewModel>(configuration, "Baud rate").Value = 50000;
                // What the box's keypad does: opened, 7 pressed.
                var bits = Option<IntegerAdvancedOptionViewModel>(configuration, "Data bits");
                // The reactor binds the keypad to the option's Number and NumberRange. Reset(true)
                // opens it, and the "7" sent on Input is the key press, which must reach the
                // option for the decoder to use 7 data bits.
                var keypad = new CalculatorInputReactor<IntegerAdvancedOptionViewModel>(bits, nameof(bits.Number), nameof(bits.NumberRange), () => 0);
                keypad.Reset(true);
                keypad.Input.OnNext("7");
                wizard.Finish.Execute(null);
                // A 7-bit frame: start bit 0, then 0x41 least significant bit first in 7 bits,
                // stop bit 1, then idle.
                main.Model.AddBuffer(Buffer(Line("0" + Wave.Lsb(0x41, 7) + "1" + "11", 100, 3.3, 0)));
                Assert.Equal(new[] { "0x41" }, Cells(wizard.Tables[0], "Data bytes"));
            }
        }

        [Fact]
        public void TheTablesOfTheDecodersNamed_ExportAsTheyAreShown()
        {
            var uart = Line(UartFrame('a') + "11" + UartFrame(',') + "11" + UartFrame('"') + "11", 100, 3.3, 0);
            var wizard = Wizard(ScopeShowing(uart, Line(LinFrame(0x10, new byte[] { 0x12 }), 250, 12, 0)));
            Option<BaudRateAdvancedOptionViewModel>(Choose(wizard, "RS232/UART"), "Baud rate").Value = 50000;
            wizard.Finish.Execute(null);
            var configuration = Choose(wizard, "LIN");
            configuration.Inputs[0].Source = "B";
            wizard.Finish.Execute(null);
            var table = wizard.Tables[0];
            table.DisplayType = "ASCII";
            // Disabling the start time field leaves it out of the export as well as the table.
            table.Fields.Fields.First(field => field.Name == "Start time (s)").IsEnabled = false;
            var path = _folder.File("decoders.csv");

            Assert.Equal(new[] { "RS232/UART", "LIN" }, wizard.DecoderNames);
            // Only the decoder named is exported: its name on a line, then the header, then each
            // row as the display type shows it.
            wizard.Export(new[] { "RS232/UART" }, path);

            // Cells holding a comma or a quote are quoted and inner quotes doubled, as in CSV; the
            // last, empty line shows that the file ends with a blank line.
            Assert.Equal(new[]
            {
                "RS232/UART",
                "Packet,Start Bit,Data bytes,Parity Bits,Stop Bits,Error",
                "Data,0,a,,1,",
                "Data,0,\",\",,1,",
                "Data,0,\"\"\"\",,1,",
                ""
            }, File.ReadAllLines(path));
        }

        [Fact]
        public void OpeningAFileThatIsNoTemplate_IsRefused_AndTheSetUpStays()
        {
            var wizard = Wizard(ScopeShowing(Line("1", 100, 0, 0)));
            var configuration = Choose(wizard, "LIN");
            var path = _folder.File("capture.pssx");
            // Text that is not a template, under a capture's extension.
            File.WriteAllText(path, "GarraRio .pssx 1");

            Assert.Throws<InvalidDataException>(() => wizard.OpenTemplate(path));
            Assert.Same(configuration, wizard.Configuration);
        }

        [Fact]
        public void AFilterItem_TakesItsEditsOnUpdate_AndRemovedLetsEveryRowThrough()
        {
            var wizard = Wizard(ScopeShowing(Line(UartFrame(1) + "11" + UartFrame(2) + "11" + UartFrame(3) + "11", 100, 3.3, 0)));
            Option<BaudRateAdvancedOptionViewModel>(Choose(wizard, "RS232/UART"), "Baud rate").Value = 50000;
            wizard.Finish.Execute(null);
            var table = wizard.Tables[0];
            table.DisplayType = "Decimal";
            AddFilter(table, "Data bytes", ComparisonKind.GreaterThanOrEqual, "2");
            Assert.Equal(new[] { "2", "3" }, Cells(table, "Data bytes"));

            var item = table.Filter.Items.Single();
            // Editing the item's operator changes nothing until Update applies it.
            item.Operator = ComparisonKind.LessThan;
            Assert.Equal(new[] { "2", "3" }, Cells(table, "Data bytes"));
            item.Update.Execute(null);
            Assert.Equal(new[] { "1" }, Cells(table, "Data bytes"));
            // Removing the only item leaves no filter, so all three rows show.
            item.Remove.Execute(null);
            Assert.Equal(new[] { "1", "2", "3" }, Cells(table, "Data bytes"));
        }

        [Fact]
        public void ASortAskedByTheTablesView_OrdersTheRowsByThatColumn()
        {
            var wizard = Wizard(ScopeShowing(Line(UartFrame('b') + "11" + UartFrame('c') + "11" + UartFrame('a') + "11", 100, 3.3, 0)));
            Option<BaudRateAdvancedOptionViewModel>(Choose(wizard, "RS232/UART"), "Baud rate").Value = 50000;
            wizard.Finish.Execute(null);
            var table = wizard.Tables[0];
            // RequestsSender is the channel the table's view uses for its requests; the test sends
            // through it as the grid would.
            var requests = _tables.Backend(table.MemberId).RequestsSender;

            // What the grid sends for a click on the fourth column's header (Data bytes), then a second click.
            requests.NotifySortingChanged(SortDirection.Ascending, 3);
            Assert.Equal(new[] { "0x61", "0x62", "0x63" }, Cells(table, "Data bytes"));
            requests.NotifySortingChanged(SortDirection.Descending, 3);
            // The descending order is read from the backend's rows, what the view is handed, with
            // Data bytes at cell index 3.
            Assert.Equal(new[] { "0x63", "0x62", "0x61" }, _tables.Backend(table.MemberId).Rows.Select(row => row.Cells[3]));
        }

        /// <summary>The line levels of bits, a number of samples each, after two bit times of the level of a 1.</summary>
        private static double[] Line(string bits, int samplesPerBit, double one, double zero)
        {
            // Line("10", 2, 3.3, 0) reads "1110", which gives 3.3 six times, then 0 twice.
            return ("11" + bits).SelectMany(bit => Enumerable.Repeat(bit == '1' ? one : zero, samplesPerBit)).ToArray();
        }

        /// <summary>A buffer of a channel (A, B ...) a line, each held at its last level to the length of the longest.</summary>
        private static WaveformBuffer Buffer(params double[][] lines)
        {
            // Every line needs at least one sample, since Last reads it. With lines of 3 and 5
            // samples, the first gets its last level twice more.
            int length = lines.Max(line => line.Length);
            var channels = lines.Select((line, i) => new ChannelSamples(((char)('A' + i)).ToString(), "V", line.Concat(Enumerable.Repeat(line.Last(), length - line.Length)).ToArray()));
            return new WaveformBuffer(Interval, 0, channels.ToList());
        }

        /// <summary>A scope model showing a capture of one buffer, <see cref="Buffer"/>, its channels on.</summary>
        private static ScopeModel ScopeShowing(params double[][] lines)
        {
            var scope = new DeviceController().ScopeModel;
            foreach (var channel in scope.Channels.Take(lines.Length))
                channel.Enabled = true;
            // The waveform item takes the scope's settings; its single buffer is the one Buffer
            // builds.
            var waveform = new WaveformItem(scope.GetSettings(), 1);
            waveform.Buffers.Add(Buffer(lines));
            scope.Waveform = waveform;
            return scope;
        }

        private SerialDecodingWizardViewModel Wizard(ScopeModel scope)
        {
            // Decoders come from the plug-ins discovered in the test's base directory, and the
            // tables use this test's store.
            return new SerialDecodingWizardViewModel(scope, ProtocolPluginDiscovery.Discover(AppDomain.CurrentDomain.BaseDirectory), _tables);
        }

        /// <summary>The main window as the program makes it, with the tables' backends of the test's and the channels given on.</summary>
        private MainWindowUnderTest MainWindow(params string[] channels)
        {
            var main = new MainWindowUnderTest();
            foreach (var channel in main.Model.Channels.Where(channel => channels.Contains(channel.Name)))
                channel.Enabled = true;
            // Registered so the window's decoders hand their rows to this test's store; the
            // factory returns the same instance each time.
            VelbebexIoC.Default.Register<ITableBackendStore, Tables>().Factory(type => _tables);
            return main;
        }

        /// <summary>Presses the Serial Decoding tool: the options panel shows the main window's wizard.</summary>
        private static SerialDecodingWizardViewModel PressTheTool(MainWindowUnderTest main)
        {
            main.Press("SerialDecoding");
            // The options panel must be the serial decoding one, showing the window's own wizard,
            // which is the instance returned.
            var panel = Assert.IsType<SerialDecodingOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
            Assert.Same(main.ViewModel.SerialDecoding, panel.Options);
            return main.ViewModel.SerialDecoding;
        }

        private static SerialDecodingConfigurationViewModel Choose(SerialDecodingWizardViewModel wizard, string decoder)
        {
            // Single throws unless exactly one decoder has that name; the configuration returned
            // is the one the choice set up.
            wizard.Decoders.Decoders.Single(choice => choice.Name == decoder).Choose.Execute(null);
            return wizard.Configuration;
        }

        private static T Option<T>(SerialDecodingConfigurationViewModel configuration, string header)
        {
            // The cast goes through object because T has no constraint; Single requires exactly
            // one option of type T with that header.
            return configuration.AdvancedOptions.Select(item => item.Option).OfType<T>().Single(option => ((AdvancedOptionViewModelBase)(object)option).Header == header);
        }

        /// <summary>Sets up a filter item in the add view and adds it.</summary>
        private static void AddFilter(SerialDecodingTableViewModel table, string heading, ComparisonKind comparison, string query)
        {
            var add = table.Filter.AddFilter;
            add.Column = add.Columns.Single(column => column.Name == heading);
            add.Operator = comparison;
            add.Query = query;
            add.Add.Execute(null);
        }

        private static IEnumerable<string> Cells(SerialDecodingTableViewModel table, string heading)
        {
            // The column is the heading's position among the fields; a heading not among them
            // gives -1.
            int column = table.Fields.Fields.Select(field => field.Name).ToList().IndexOf(heading);
            return table.Rows.Select(row => row.Cells[column]);
        }

        /// <summary>The tables' backends as the table views would have them: the rows each was handed last.</summary>
        internal sealed class Tables : TableBackendStore<Tables.Table>
        {
            /// <summary>
            /// The store creates a Table for an id on the first request and hands back that one
            /// after, so Backend and the table views share it.
            /// </summary>
            public Table Backend(Guid id) => (Table)GetOrCreateTableBackend(id);

            protected override Table CreateTableBackend(Guid id) => new Table { Id = id };

            public sealed class Table : ITableBackend
            {
                public Guid Id { get; set; }

                public ITableRequestsSender RequestsSender { get; } = new TableRequestsSender();

                /// <summary>
                /// Null until the table hands over its first rows.
                /// </summary>
                public ITableRow[] Rows { get; private set; }

                /// <summary>
                /// Only the rows are kept; the search results and the other calls are ignored.
                /// </summary>
                public void UpdateRows(ITableRow[] rows, int[] searchResults) => Rows = rows;

                public void UpdateColumns(IEnumerable<ITableColumn> columns)
                {
                }

                public void SelectAndScrollToItem(ITableRow row)
                {
                }

                public void NavigateSearchResult(bool backwards)
                {
                }
            }
        }
    }
}
