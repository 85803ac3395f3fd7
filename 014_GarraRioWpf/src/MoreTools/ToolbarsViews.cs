/*
 * Supplies constructors for four toolbar views, and each one builds its markup-defined content
 * through InitializeComponent when the view is constructed.
 */
using System.Windows.Controls;


namespace GarraRio.Wpf.MoreTools
{
    internal sealed partial class AboutToolbarView
    {
        public AboutToolbarView()
        {
            // Must run before anything touches the view's named elements, because this call
            // creates them.
            InitializeComponent();
        }
    }

    internal sealed partial class ActionsToolbarView
    {
        public ActionsToolbarView()
        {
            InitializeComponent();
        }
    }

    internal sealed partial class AutoSetupToolbarView
    {
        public AutoSetupToolbarView()
        {
            InitializeComponent();
        }
    }

    internal sealed partial class ChannelLabelsToolbarView
    {
        public ChannelLabelsToolbarView()
        {
            InitializeComponent();
        }
    }
}
