/*
 * A plain user control for the trigger panel's channel category. Its constructor only loads the
 * XAML content, without setting a title or wiring a view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for TriggerOptionsPanelChannelCategoryView.xaml
    /// </summary>
    internal sealed partial class TriggerOptionsPanelChannelCategoryView : UserControl
    {
        #region Init & Cleanup
        public TriggerOptionsPanelChannelCategoryView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
