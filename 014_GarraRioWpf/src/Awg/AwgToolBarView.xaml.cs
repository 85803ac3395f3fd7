/*
 * Collapses or shows the labels of HorizontalImageLabelledTableButton descendants whenever the
 * toolbar is resized.
 */
#pragma warning disable CA1307

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Awg
{
    internal sealed partial class AwgToolBarView : UserControl
    {
        public AwgToolBarView()
        {
            InitializeComponent();
        }

        private void OnToolBarResize(object sender, SizeChangedEventArgs e)
        {
            var newSize = e.NewSize;

            // Widths below the value IntLookup.bqw returns for 186 collapse the labels, and any
            // wider size shows them again, so each resize reapplies the rule to every button
            // found.
            var threshold = IntLookup.bqw(186);
            var hideLabels = newSize.Width < threshold;

            foreach (var child in VisualTreeSearch.ListDescendantsOfType<HorizontalImageLabelledTableButton>(this))
            {
                child.LabelVisibility = hideLabels ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
