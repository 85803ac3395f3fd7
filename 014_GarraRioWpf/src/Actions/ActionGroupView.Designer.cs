using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionGroupView.xaml
/// </summary>
internal sealed partial class ActionGroupView : UserControl
{
    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionGroupView"/> class.
    /// </summary>
    public ActionGroupView()
    {
        this.InitializeComponent();
    }

    #endregion
}
