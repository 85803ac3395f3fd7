/*
 * Code-behind for the toggle view, holding no logic beyond loading its markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    internal sealed partial class DigitalTriggerToggleView : UserControl
    {
        public DigitalTriggerToggleView()
        {
            InitializeComponent();
        }
    }
}
