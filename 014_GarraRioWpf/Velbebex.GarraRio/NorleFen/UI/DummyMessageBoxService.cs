namespace NorleFen.UI
{
    /// <summary>
    /// The message box service GarraRio registers: GarraRio tells its messages through its own
    /// message views (IMessageService), so a message box asked for here is not shown and reads as
    /// confirmed.
    /// </summary>
    public sealed class DummyMessageBoxService : IMessageBoxService
    {
        /// <inheritdoc />
        public DialogResults Show(string text, string caption, bool withCancel) => DialogResults.OK;
    }
}
