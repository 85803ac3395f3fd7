/*
 * Code-behind for the interactive test user control; its constructor only loads the control's XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.InteractiveTest
{
    /// <summary>
    /// Interactive test view.
    /// </summary>
    internal sealed partial class InteractiveTestView : UserControl
    {
        #region Constructor

        public InteractiveTestView()
            => this.InitializeComponent();

        #endregion Constructor
    }
}
