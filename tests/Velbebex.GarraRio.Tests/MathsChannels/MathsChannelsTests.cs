using System.Linq;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.MathsChannels;
using Xunit;

namespace Velbebex.GarraRio.Tests.MathsChannels
{
    public class MathsChannelsTests
    {
        [Fact]
        public void AFormulaWrittenInTheEditor_GivesTheComputedChannel_AndAFormulaWithAnErrorIsRefused()
        {
            var maths = new MathsChannelsViewModel();
            maths.NewChannelCommand.Execute(null);
            var editor = maths.Editor;
            editor.Name = "Sum";
            // "A" typed, then "+" and "B" from the editor's buttons at the caret.
            editor.Entry.Formula = "A";
            editor.Entry.SelectionStart = 1;
            editor.InsertSections.Sections.SelectMany(section => section.Rows).SelectMany(row => row).Single(item => item.Text == "+").InsertCommand.Execute(null);
            editor.InsertSections.Sections[0].Rows[0].Single(item => item.Text == "B").InsertCommand.Execute(null);
            Assert.Equal("A+B", editor.Entry.Formula);
            editor.FinishCommand.Execute(null);
            Assert.Null(maths.Editor);

            var sine = TestWaveforms.Sine(100, 50, 1);
            var ramp = Enumerable.Range(0, 100).Select(i => i / 100.0).ToArray();
            var computed = maths.Compute(TestWaveforms.Buffer(sine, ramp)).Single();
            Assert.Equal("Sum", computed.Name);
            Assert.Equal(sine.Zip(ramp, (a, b) => a + b), computed.Samples);

            maths.NewChannelCommand.Execute(null);
            maths.Editor.Name = "Broken";
            maths.Editor.Entry.Formula = "A+*B";
            maths.Editor.FinishCommand.Execute(null);
            Assert.False(maths.Editor.IsValid);
            Assert.False(string.IsNullOrEmpty(maths.Editor.ErrorMessage));
            Assert.Single(maths.Channels);
        }
    }
}
