using GarraRio.Wpf.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// The main part of the channel range option's UI. Contains a ListView embedded with radio buttons representing the
  /// view options given to it.
  /// </summary>
  internal sealed partial class ChannelRangeOptionView : UserControl
  {
    #region Public Properties

    /// <summary>
    /// Whether or not this view is showing labels on the buttons or not. Showing labels requires a wider button
    /// </summary>
    public bool HasLabel
    {
      get => (bool)GetValue(HasLabelProperty);
      set => SetValue(HasLabelProperty, value);
    }

    #endregion

    #region Class Functions

    /// <summary>
    /// Creates a new instance
    /// </summary>
    public ChannelRangeOptionView()
    {
      InitializeComponent();

      RangePanel.PreviewMouseWheel += (s, e) =>
      {
        if (e.Handled == false)
        {
          e.Handled = true;
          // Marks the event handled so the inner ListView does not consume the wheel, then
          // re-raises a copy on the parent so the enclosing panel scrolls instead.
          var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = s };
          // If the sender has no UIElement parent the wheel event is swallowed, because it was
          // already marked handled above.
          if (((Control)s).Parent is not UIElement parent) return;
          parent.RaiseEvent(eventArg);
        }
      };
    }

    #endregion

    #region Class Fields

    /// <summary>
    /// Defaults to true, so buttons are wide enough for labels unless a binding turns them off.
    /// </summary>
    public static readonly DependencyProperty HasLabelProperty =
      DependencyProperty.Register(
        nameof(HasLabel),
        typeof(bool),
        typeof(ChannelRangeOptionView),
        new PropertyMetadata(true)
      );

    #endregion
  }
}
