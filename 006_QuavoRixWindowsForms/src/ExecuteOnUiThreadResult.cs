namespace QuavoRix.Windows.Forms
{
    /// <summary>
    /// What ControlExtensionMethods.ExecuteOnUiThread did with the action.
    /// </summary>
    public enum ExecuteOnUiThreadResult
    {
        Queued,
        CouldNotBeQueuedOrExecuted,
        ExecutedSuccessfully,
    }
}
