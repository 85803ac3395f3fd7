using System.Linq;
using System.Reactive.Subjects;
using Velbebex.ViewModels.Base;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The buttons of a SynchronizedChoiceWrappingMultiStateControl: each binds its command to an
    /// item's Select and its selection to the item's IsSelected.
    /// </summary>
    public class SynchronizedChoiceTests
    {
        [Fact]
        public void ChoosingAnItemWritesTheSourceAndDeselectsTheOthers()
        {
            var source = new BehaviorSubject<string>("A");
            var items = new[] { "A", "B", "C" }
                .Select(name => new SynchronizedChoiceItemViewModel<string>(name, name, source, source.OnNext))
                .ToArray();
            Assert.Equal(new[] { true, false, false }, items.Select(i => i.IsSelected));

            items[2].Select.Execute(null);

            Assert.Equal("C", source.Value);
            Assert.Equal(new[] { false, false, true }, items.Select(i => i.IsSelected));

            // A disabled item cannot be chosen; a change of the source itself reaches the buttons.
            items[1].IsEnabled = false;
            Assert.False(items[1].Select.CanExecute(null));
            items[1].Select.Execute(null);
            Assert.Equal("C", source.Value);
            source.OnNext("A");
            Assert.Equal(new[] { true, false, false }, items.Select(i => i.IsSelected));
        }
    }
}
