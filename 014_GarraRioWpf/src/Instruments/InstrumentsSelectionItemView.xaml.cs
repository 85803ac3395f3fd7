/*
 * Code-behind for a WPF user control whose layout is defined in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Instruments
{
    /// <summary>
    /// Instruments selection item view.
    /// </summary>
    internal sealed partial class InstrumentsSelectionItemView
        : UserControl
    {
        #region Constructor

        /// <summary>
        /// InitializeComponent loads that XAML markup into this control.
        /// </summary>
        public InstrumentsSelectionItemView()
            => this.InitializeComponent();

        #endregion Constructor
    }
}
