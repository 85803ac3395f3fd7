/*
 * Code-behind for the logic gate control view; it only loads its markup, with no other behaviour.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    internal sealed partial class TriggerLogicGateControlView : UserControl
    {
        public TriggerLogicGateControlView()
        {
            InitializeComponent();
        }
    }
}
