/*
 * Nine toolbar user controls are declared here, each a partial class whose markup half supplies
 * its child elements. Eight constructors load that markup and then give one named child element
 * its LabelResourceId, taken from ConverterSupport.StringVault.GetString with a fixed numeric key
 * per view. The ninth, SetupByChannelLabelToolbarView, only loads its markup.
 */
namespace GarraRio.Wpf.MoreTools
{
    internal sealed partial class PrintToolbarView : System.Windows.Controls.UserControl
    {
        public PrintToolbarView()
        {
            // InitializeComponent must run first because it creates the elements declared in
            // markup and fills named fields such as Print. Before the call those fields are still
            // null, so the assignment below would throw.
            InitializeComponent();
            // The fixed key goes to StringVault.GetString, and the returned value is stored as the
            // label id. Every constructor below repeats this pattern with its own key.
            Print.LabelResourceId = ConverterSupport.StringVault.GetString(13682);
        }
    }

    internal sealed partial class ReferenceWaveformToolbarView : System.Windows.Controls.UserControl
    {
        public ReferenceWaveformToolbarView()
        {
            InitializeComponent();
            ReferenceWaveform.LabelResourceId = ConverterSupport.StringVault.GetString(15553);
        }
    }

    internal sealed partial class ResetConfigToolbarView : System.Windows.Controls.UserControl
    {
        public ResetConfigToolbarView()
        {
            InitializeComponent();
            ResetConfigToolbar.LabelResourceId = ConverterSupport.StringVault.GetString(13255);
        }
    }

    internal sealed partial class RulersToolbarView : System.Windows.Controls.UserControl
    {
        public RulersToolbarView()
        {
            InitializeComponent();
            this.Rulers.LabelResourceId = ConverterSupport.StringVault.GetString(13054);
        }
    }

    internal sealed partial class SaveDialogToolbarView : System.Windows.Controls.UserControl
    {
        public SaveDialogToolbarView()
        {
            InitializeComponent();
            SaveDialog.LabelResourceId = ConverterSupport.StringVault.GetString(12688);
        }
    }

    internal sealed partial class SendFeedbackToolbarView : System.Windows.Controls.UserControl
    {
        public SendFeedbackToolbarView()
        {
            InitializeComponent();
            SendFeedback.LabelResourceId = ConverterSupport.StringVault.GetString(12439);
        }
    }

    internal sealed partial class SerialDecodingToolbarView : System.Windows.Controls.UserControl
    {
        public SerialDecodingToolbarView()
        {
            InitializeComponent();
            this.SerialDecoding.LabelResourceId = ConverterSupport.StringVault.GetString(14270);
        }
    }

    internal sealed partial class SettingsToolbarView : System.Windows.Controls.UserControl
    {
        public SettingsToolbarView()
        {
            InitializeComponent();
            this.Settings.LabelResourceId = ConverterSupport.StringVault.GetString(14094);
        }
    }

    internal sealed partial class SetupByChannelLabelToolbarView : System.Windows.Controls.UserControl
    {
        public SetupByChannelLabelToolbarView()
        {
            // Unlike the other views, no LabelResourceId is assigned here, so the control keeps
            // whatever its markup defines.
            InitializeComponent();
        }
    }
}
