using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionRemoveView.xaml
/// </summary>
internal sealed partial class ActionRemoveView : UserControl
{
    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionRemoveView"/> class.
    /// </summary>
    public ActionRemoveView()
    {
        this.InitializeComponent();
    }

    #endregion
}
