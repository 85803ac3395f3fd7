/*
 * Collapses the labels of the toolbar's labelled buttons whenever the toolbar gets narrower than a
 * fixed width, and shows them again when it widens.
 */
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Masks
{
    internal sealed partial class MasksToolBarView
    {
        public MasksToolBarView() => this.InitializeComponent();

        private void HandleToolBarSizeChanged( object sender, SizeChangedEventArgs e )
        {
            Size newSize = e.NewSize;
            int minToolBarWidthBeforeLabelsHidden = 720;
            // Strict less-than: at exactly 720 wide the labels stay visible, while at 719.5 they
            // collapse.
            bool hideLabels = newSize.Width < minToolBarWidthBeforeLabelsHidden;
            foreach ( HorizontalImageLabelledTableButton button in VisualTreeSearch.ListDescendantsOfType<HorizontalImageLabelledTableButton>( this ) )
                button.LabelVisibility = hideLabels ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
