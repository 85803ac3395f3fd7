using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ConverterSupport
{
    /// <summary>
    /// Selection happens only on a left-button release, never on press.
    /// </summary>
    internal sealed class SelectingListView : ListView
    {
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Every mouse-up is marked handled, including those for other buttons, so no default
            // handling runs.
            e.Handled = true;

            if (e.ChangedButton != MouseButton.Left) return;
            
            // The Items check skips containers whose content is not an item of this list.
            if (ContainerFromElement((Visual)e.OriginalSource) is ListBoxItem listBoxItem && Items.Contains(listBoxItem.Content))
            {
                SelectedItem = listBoxItem.Content;
            }
        }
        
        /// <summary>
        /// Swallowing presses on items stops the default selection on mouse down, so selection only
        /// happens on release.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Visual visual && ContainerFromElement(visual) is ListBoxItem)
            {
                e.Handled = true;
            }
        }
    }
}
