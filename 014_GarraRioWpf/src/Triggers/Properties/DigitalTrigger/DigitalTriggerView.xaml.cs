/*
 * Digital trigger view code-behind; the constructor just calls InitializeComponent to load the
 * markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    internal sealed partial class DigitalTriggerView : UserControl
    {
        public DigitalTriggerView()
        {
            InitializeComponent();
        }
    }
}
