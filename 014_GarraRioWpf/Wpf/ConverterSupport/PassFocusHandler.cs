namespace ConverterSupport
{
    /// <summary>
    /// Handles a digital trigger entry box's request to pass the focus on (DigitalTriggerEntryItemEntry's
    /// PointChanged): the box of the index it gives takes it, clearing its point when asked.
    /// </summary>
    internal delegate void PassFocusHandler(object sender, ItemRoutedEventArgs e);
}
