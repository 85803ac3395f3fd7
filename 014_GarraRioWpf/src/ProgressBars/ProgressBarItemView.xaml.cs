/*
 * Code-behind for a view that derives from ProgressBarControl and inherits its resource id,
 * progress and maximum properties. The constructor only loads the XAML.
 */
using System.Windows.Controls;


namespace GarraRio.Wpf.ProgressBars
{
    /// <summary>
    /// Interaction logic for ProgressBarItemView.xaml
    /// </summary>
    internal sealed partial class ProgressBarItemView : ProgressBarControl
    {
        public ProgressBarItemView()
        {
            InitializeComponent();
        }

    }
}
