namespace Velbebex.DeviceInteraction.Can
{
    /// <summary>
    /// The result of a CAN database (.dbc) import, as the save dialog AppStartup.RegisterViews pairs with
    /// SelectFileSaveDialogViewModel&lt;DbcImportResultViewModel&gt; saves it. Nothing in the program reads a member
    /// of it.
    /// </summary>
    public sealed partial class DbcImportResultViewModel
    {
    }
}
