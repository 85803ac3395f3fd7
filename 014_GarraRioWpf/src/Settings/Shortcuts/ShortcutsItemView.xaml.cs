/*
 * A user control whose only code loads the layout declared in its XAML when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Settings.Shortcuts
{
    /// <summary>
    /// Interaction logic for ShortcutsItemView.xaml
    /// </summary>
    internal sealed partial class ShortcutsItemView : UserControl
    {
        public ShortcutsItemView()
        {
            // Builds the controls declared in the paired XAML; without this call the control stays
            // empty.
            InitializeComponent();
        }
    }
}
