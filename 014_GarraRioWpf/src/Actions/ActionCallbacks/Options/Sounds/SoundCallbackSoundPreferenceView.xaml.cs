/*
 * The code-behind for the view of a sound callback's sound preference, which only loads its
 * XAML-defined content and adds no state or handlers.
 */
namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds
{
    using GarraRio.Core.Preferences.SystemPreferences.UserPreferences.Options.Sound;
    using GarraRio.Core.Validation;
    using Velbebex.Measurements.ExtensionMethods;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SoundCallbackSoundPreferenceView.xaml
    /// </summary>
    internal sealed partial class SoundCallbackSoundPreferenceView :
        #region Base Types
        UserControl
        #endregion
        #region Interfaces
        #endregion
    {
        #region Explicitly Implemented Members
        #endregion

        #region Constructors
        public SoundCallbackSoundPreferenceView()
        {
            // This builds the element tree declared in the XAML; without it the control is empty.
            this.InitializeComponent();
        }
        #endregion
    }
}
