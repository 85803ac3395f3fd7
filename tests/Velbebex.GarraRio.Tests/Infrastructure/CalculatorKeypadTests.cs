using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.Services.Engineering.NumberFormat;
using Xunit;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The keypad of a CalculatorTextBox: it makes a CalculatorInputReactor over the view model's
    /// bound value and range properties and hands it each key.
    /// </summary>
    public class CalculatorKeypadTests
    {
        private sealed class LevelViewModel : ViewModelBase
        {
            public EngineeringNumber Level { get; set; } = new EngineeringNumber(2f, EngineeringUnit.Volts);

            public Range<EngineeringNumber> LevelRange { get; } =
                new Range<EngineeringNumber>(new EngineeringNumber(-20f, EngineeringUnit.Volts), new EngineeringNumber(20f, EngineeringUnit.Volts), new EngineeringNumber(0.001f, EngineeringUnit.Volts));
        }

        [Fact]
        public void KeysTypeANumberInAPrefixWithinTheRange()
        {
            var viewModel = new LevelViewModel();
            var keypad = new CalculatorInputReactor<LevelViewModel>(viewModel, nameof(LevelViewModel.Level), nameof(LevelViewModel.LevelRange), () => 3);
            string unit = null;
            keypad.UnitChanged += u => unit = u;

            keypad.Reset(true);
            foreach (string key in new[] { "1", "2", "Dot", "5", "m", "NEG" })
                keypad.Input.OnNext(key);

            Assert.Equal(-0.0125, viewModel.Level.Value, 6);
            Assert.Equal("mV", unit);

            // A value beyond the range is written as its end; an unknown key changes nothing.
            foreach (string key in new[] { "CLR", "5", "0", "0", "0", "0", "MAG-1", "x" })
                keypad.Input.OnNext(key);
            Assert.Equal(20, viewModel.Level.Value, 6);
            Assert.Equal("50000", keypad.Value);
            Assert.Equal(new[] { "m", string.Empty }, keypad.Magnitudes);
        }
    }
}
