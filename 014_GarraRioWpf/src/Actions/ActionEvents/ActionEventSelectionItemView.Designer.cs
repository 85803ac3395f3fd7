using System;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents;

/// <summary>
/// Interaction logic for ActionEventSelectionItemView.xaml
/// </summary>
internal sealed partial class ActionEventSelectionItemView : UserControl
{
    #region Events

    /// <summary>
    /// Close popup request event.
    /// </summary>
    public event Action ClosePopupRequest;

    #endregion

    #region Class Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="ActionEventSelectionItemView"/> class.
    /// </summary>
    public ActionEventSelectionItemView()
    {
        this.InitializeComponent();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Handle the click event,
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments.</param>
    private void OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        e.Handled = true;
        var handler = this.ClosePopupRequest;
        if (handler == null)
        {
            return;
        }
        handler();
    }

    #endregion
}
