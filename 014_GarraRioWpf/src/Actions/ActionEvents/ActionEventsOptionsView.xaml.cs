/*
 * Code-behind whose constructor only loads the view's XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;

namespace GarraRio.Wpf.Actions.ActionEvents
{
    // Interaction logic for ActionEventsOptionsView.xaml
    internal sealed partial class ActionEventsOptionsView
    {
        public ActionEventsOptionsView()
        {
            InitializeComponent();
        }
    }
}
