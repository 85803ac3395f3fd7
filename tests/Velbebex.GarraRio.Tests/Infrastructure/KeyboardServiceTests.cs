using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The main window hands each key combination to the keyboard service that
    /// Velbebex.Interop.Windows.Bootstrap registers, and marks the key handled when a shortcut ran.
    /// </summary>
    public class KeyboardServiceTests
    {
        [Fact]
        public void AShortcutRunsItsCommandWhileItCanRun()
        {
            Velbebex.Interop.Windows.Bootstrap.RegisterTypes();
            var keyboard = VelbebexIoC.Default.Resolve<IKeyboardService>();
            int saved = 0;
            bool canSave = true;
            using (keyboard.RegisterShortcut("Ctrl+S", new RelayCommand(() => saved++, () => canSave)))
            {
                Assert.True(keyboard.HandleKeySequence("Ctrl+S"));
                Assert.True(keyboard.HandleKeySequence("ctrl+s"));
                Assert.False(keyboard.HandleKeySequence("Ctrl+Shift+S"));
                canSave = false;
                Assert.False(keyboard.HandleKeySequence("Ctrl+S"));
                Assert.Equal(2, saved);
            }

            canSave = true;
            Assert.False(keyboard.HandleKeySequence("Ctrl+S"));
        }
    }
}
