/*
 * Checks that a sound made from a resource that holds no wave can be stopped and disposed without
 * throwing.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Xunit;

namespace Velbebex.GarraRio.Tests.Actions
{
    public class SoundTests
    {
        [Fact]
        public void ResourceSound_ForAResourceThatIsNoWave_StopsAndDisposesWithoutError()
        {
            if (!VelbebexIoC.Default.IsRegistered<Localizer>())
                VelbebexIoC.Default.Register<Localizer>();
            var completed = 0;
            var sound = new ConverterSupport.SoundFactory().CreateFromResource("ActionSound_NoSuchSound");
            sound.PlaybackCompleted += () => completed++;

            sound.Stop();
            sound.Dispose();

            // Stop raised PlaybackCompleted once, and Dispose did not raise it again.
            Assert.Equal(1, completed);
        }
    }
}
