using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionEnabledView.xaml
/// </summary>
internal sealed partial class ActionEnabledView : UserControl
{
    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionEnabledView"/> class.
    /// </summary>
    public ActionEnabledView()
    {
        this.InitializeComponent();
    }

    #endregion
}
