namespace ConverterSupport
{
    /// <summary>
    /// Handles a digital-trigger entry's request to move the focus to another point (its
    /// <see cref="ItemRoutedEventArgs"/> carry the point's index).
    /// </summary>
    internal delegate void PassFocusHandler(object sender, ItemRoutedEventArgs e);
}
