namespace Velbebex.HelperClasses
{
    /// <summary>
    /// The texts of the popup helpers' errors.
    /// </summary>
    public static class Strings
    {
        /// <summary>Followed by the name of the type the popup window should be.</summary>
        public static string PV_PopupWindowManager_IsNotOfType => "The popup window is not of type ";
    }
}
