namespace NorleFen.UI
{
    /// <summary>Shows a message to the user and returns how it was closed.</summary>
    public interface IMessageBoxService
    {
        DialogResults Show(string text, string caption, bool withCancel);
    }
}
