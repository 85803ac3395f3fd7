/*
 * Fixes a themed scroll bar to horizontal orientation; all other appearance and behavior come from
 * ThemedScrollBarBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
 
using Velbebex.Common.Types.DataPresentation; 
using GarraRio;

namespace GarraRio.Wpf.Controls.ScrollBars
{
    /// <summary>
    /// A themed ScrollBar with horizontal orientation.
    /// </summary>
    internal sealed class HorizontalThemedScrollBar : ThemedScrollBarBase
    {
        #region Constructors
        public HorizontalThemedScrollBar()
        {
            // Set as a local value, so it outranks style setters; without it the bar keeps
            // ScrollBar's vertical default.
            this.Orientation = Orientation.Horizontal;
        }
        #endregion
    }
}
