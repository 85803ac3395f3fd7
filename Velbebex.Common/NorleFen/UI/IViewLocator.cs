namespace NorleFen.UI
{
    /// <summary>Gives the views (dialogs) of the user interface in use.</summary>
    public interface IViewLocator
    {
        ISaveFileDialog GetSaveFileDialog();
    }
}
