namespace NorleFen.UI
{
    /// <summary>How a dialog was closed.</summary>
    public enum DialogResults
    {
        None,
        OK,
        Cancel,
    }
}
