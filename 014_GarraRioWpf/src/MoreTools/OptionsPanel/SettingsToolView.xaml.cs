/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to build its
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    internal sealed partial class SettingsToolView : UserControl
    {
        public SettingsToolView()
        {
            InitializeComponent();
        }
    }
}
