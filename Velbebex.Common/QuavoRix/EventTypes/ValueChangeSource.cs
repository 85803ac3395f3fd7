namespace QuavoRix.EventTypes
{
    /// <summary>
    /// Where a value change came from: set by code, or made by the user through the UI.
    /// </summary>
    public enum ValueChangeSource
    {
        CodeBehind,
        UserInterface,
        /// <summary>
        /// The name 016's TachSelector tests for a user's click; the same value as UserInterface,
        /// which the radio-button group manager raises.
        /// </summary>
        UserControlUi = UserInterface,
    }
}
