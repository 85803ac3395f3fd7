namespace Velbebex.DeviceInteraction.VCDS
{
    /// <summary>
    /// The results of a VCDS session (the extended vehicle details' diagnostic record), as the save dialog
    /// AppStartup.RegisterViews pairs with SelectFileSaveDialogViewModel&lt;VcdsResultSet&gt; saves them. Nothing
    /// in the program reads a member of it.
    /// </summary>
    public sealed partial class VcdsResultSet
    {
    }
}
