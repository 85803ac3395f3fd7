using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Dialogs
{
    partial class DeviceLostView : UserControl, IComponentConnector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLostView" /> class.
        /// </summary>
        public DeviceLostView()
        {
            // Builds the panel from its XAML; the class has no other logic.
            InitializeComponent();
        }

    }
}
