/*
 * Hosts tabbed lightbox content and stops F1 key presses from reaching it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for TabbedLightboxView.xaml
    /// </summary>
    internal sealed partial class TabbedLightboxView : UserControl
    {
        public TabbedLightboxView()
        {
            InitializeComponent();
        }

        private void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F1)
            {
                return;
            }

            // Marking the tunnelling preview event handled keeps F1 from reaching the child
            // controls; other keys pass through.
            e.Handled = true;
        }
    }
}
