namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionAllowExternalCodeView.xaml
/// </summary>
internal sealed partial class ActionAllowExternalCodeView : System.Windows.Controls.UserControl
{
    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionAllowExternalCodeView"/> class.
    /// </summary>
    public ActionAllowExternalCodeView()
    {
        this.InitializeComponent();
    }

    #endregion
}
