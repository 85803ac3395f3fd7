/*
 * Exercises the settings view models against a temporary folder. Each test makes a choice, checks
 * that the shared service changes at once, and then reads the same settings file through a fresh
 * store, as the next start would. The layout test instead works on the process-wide
 * LayoutPreferences instance and restores it afterwards.
 */
using System.Globalization;
using System.IO;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.Settings.Shortcuts;
using Xunit;

namespace Velbebex.GarraRio.Tests.Settings
{
    public class SettingsTests
    {
        [Fact]
        public void Language_OffersTheLanguagesTheProgramHasTextsFor_AndTheChoiceIsKeptForTheNextStart()
        {
            using (var folder = new TempFolder())
            {
                // Only the "de" folder holds the resource assembly, and an empty file is enough
                // here for German to be offered. The folder whose name is no culture is left out
                // of the list.
                Directory.CreateDirectory(folder.File("de"));
                File.WriteAllText(Path.Combine(folder.File("de"), "Velbebex.GarraRio.resources.dll"), string.Empty);
                Directory.CreateDirectory(folder.File("no-such-culture"));
                var localizer = new Localizer { Culture = CultureInfo.GetCultureInfo("en") };
                var languages = new SettingsLanguageViewModel(localizer, new SettingsStore(folder.File("GarraRio.Settings")), folder.Path);

                var german = CultureInfo.GetCultureInfo("de").NativeName;
                Assert.Equal(new[] { CultureInfo.GetCultureInfo("en").NativeName, german }, languages.LanguageList);

                // A name that is not in the list is ignored and leaves the culture as it was.
                // Picking a listed native name switches the localizer and stores the choice.
                languages.CurrentLanguage = "Klingon";
                Assert.Equal("en", localizer.Culture.Name);
                languages.CurrentLanguage = german;
                Assert.Equal("de", localizer.Culture.Name);

                var nextStart = new Localizer { Culture = CultureInfo.GetCultureInfo("en") };
                // A fresh store on the same file, with a localizer still set to English, stands
                // for the next start, and ApplyStored must bring back German.
                SettingsLanguageViewModel.ApplyStored(nextStart, new SettingsStore(folder.File("GarraRio.Settings")));
                Assert.Equal("de", nextStart.Culture.Name);
            }
        }

        [Fact]
        public void Theme_TakesEffectAtOnce_AndIsKeptForTheNextStart()
        {
            using (var folder = new TempFolder())
            {
                var theme = new Theme { Current = ThemeSetting.Dark };
                // The setter changes the Theme it was given and also stores the choice; the view
                // model itself is not kept.
                new SettingsThemeViewModel(theme, new SettingsStore(folder.File("GarraRio.Settings"))).CurrentTheme = ThemeSetting.Light;
                Assert.Equal(ThemeSetting.Light, theme.Current);

                var nextStart = new Theme { Current = ThemeSetting.Dark };
                SettingsThemeViewModel.ApplyStored(nextStart, new SettingsStore(folder.File("GarraRio.Settings")));
                Assert.Equal(ThemeSetting.Light, nextStart.Current);
            }
        }

        [Fact]
        public void Layout_TheOptionsPanelsMoveAtOnce()
        {
            // The instance is shared by the whole test run, so the finally block unhooks the
            // handler and restores the earlier position.
            var layout = Velbebex.Services.Layouts.LayoutPreferences.Instance;
            var before = layout.PanelsPosition;
            var moves = new System.Collections.Generic.List<Velbebex.Services.Layouts.PanelPosition>();
            layout.PanelsPositionChanged += moves.Add;
            try
            {
                // Docked is set first so that the move to FloatingDialog is a real change. Clear
                // then drops anything that first set raised.
                var panels = new PanelLayoutViewModel(layout) { PanelsPosition = Velbebex.Services.Layouts.PanelPosition.Docked };
                moves.Clear();
                panels.PanelsPosition = Velbebex.Services.Layouts.PanelPosition.FloatingDialog;
                // Setting the same position twice must raise the event only once.
                panels.PanelsPosition = Velbebex.Services.Layouts.PanelPosition.FloatingDialog;

                Assert.Equal(new[] { Velbebex.Services.Layouts.PanelPosition.FloatingDialog }, moves.ToArray());
                Assert.Equal(Velbebex.Services.Layouts.PanelPosition.FloatingDialog, layout.PanelsPosition);
            }
            finally
            {
                layout.PanelsPositionChanged -= moves.Add;
                layout.PanelsPosition = before;
            }
        }

        [Fact]
        public void Shortcuts_ACombinationStartsOneActionOnly_AndTheUsersAreKeptForTheNextStart()
        {
            using (var folder = new TempFolder())
            {
                // The test relies on categories keeping the order the definitions name them,
                // Capture then File.
                var definitions = new[]
                {
                    new ShortcutDefinition("Capture", "StartStop", "Space"),
                    new ShortcutDefinition("Capture", "SingleCapture", "Ctrl+Space"),
                    new ShortcutDefinition("File", "Save", "Ctrl+S"),
                };
                var shortcuts = new ShortcutsSettingsViewModel(new SettingsStore(folder.File("GarraRio.Settings")), definitions);
                var save = shortcuts.Categories[1].Items[0];

                // Space already starts StartStop, so the change is refused: the item reports the
                // conflict and keeps Ctrl+S.
                save.KeyCombination = "Space";
                Assert.True(save.HasConflict);
                Assert.Equal("Ctrl+S", save.KeyCombination);

                // A free combination clears the conflict and moves Save over, so Ctrl+S no longer
                // starts anything.
                save.KeyCombination = "Ctrl+Shift+S";
                Assert.False(save.HasConflict);
                Assert.Equal("Save", shortcuts.FindAction("Ctrl+Shift+S"));
                Assert.Null(shortcuts.FindAction("Ctrl+S"));

                var nextStart = new ShortcutsSettingsViewModel(new SettingsStore(folder.File("GarraRio.Settings")), definitions);
                Assert.Equal("Save", nextStart.FindAction("Ctrl+Shift+S"));

                // Reset restores the default combinations and stores them, so a third view model
                // on the same file finds Save under Ctrl+S again.
                nextStart.ResetCommand.Execute(null);
                Assert.Equal("Save", new ShortcutsSettingsViewModel(new SettingsStore(folder.File("GarraRio.Settings")), definitions).FindAction("Ctrl+S"));
            }
        }
    }
}
