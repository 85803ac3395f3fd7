namespace NorleFen.UI
{
    /// <summary>How a dialog was closed.</summary>
    public enum DialogResults
    {
        None,
        OK,
        Cancel,
        /// <summary>The dialog cannot be shown from where it was asked for (e.g. without an owner window).</summary>
        NotSuitable,
    }
}
