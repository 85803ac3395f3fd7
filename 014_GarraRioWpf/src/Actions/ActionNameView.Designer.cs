using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionNameView.xaml
/// </summary>
internal sealed partial class ActionNameView : UserControl
{
    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionNameView"/> class.
    /// </summary>
    public ActionNameView()
    {
        this.InitializeComponent();
    }

    #endregion
}
