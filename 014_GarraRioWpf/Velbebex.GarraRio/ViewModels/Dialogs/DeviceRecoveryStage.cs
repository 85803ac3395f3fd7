namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// How far the scope has come in getting a lost unit back.
    /// </summary>
    public enum DeviceRecoveryStage
    {
        /// <summary>The unit stopped answering.</summary>
        Lost,

        /// <summary>Waiting for the unit to be found again.</summary>
        Searching,

        /// <summary>The unit was found again and is open.</summary>
        Reconnected,

        /// <summary>The user gave up; the scope has no unit.</summary>
        Abandoned,
    }
}
