/*
 * Code-behind for one toggle item; it only loads its markup through InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    internal sealed partial class DigitalTriggerToggleItemView : UserControl
    {
        public DigitalTriggerToggleItemView()
        {
            InitializeComponent();
        }
    }
}
