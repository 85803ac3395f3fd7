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
        protected override void OnMouseUp(MouseButtonEventArgs a)
        {
            // Every mouse-up is marked handled, including those for other buttons, so no default
            // handling runs.
            a.Handled = true;

            if (a.ChangedButton != MouseButton.Left) return;
            
            // The Items check skips containers whose content is not an item of this list.
            if (ContainerFromElement((Visual)a.OriginalSource) is ListBoxItem listBoxItem && Items.Contains(listBoxItem.Content))
            {
                SelectedItem = listBoxItem.Content;
            }
        }
        
        /// <summary>
        /// Swallowing presses on items stops the default selection on mouse down, so selection only
        /// happens on release.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs a)
        {
            if (a.OriginalSource is Visual visual && ContainerFromElement(visual) is ListBoxItem)
            {
                a.Handled = true;
            }
        }
    }
}
