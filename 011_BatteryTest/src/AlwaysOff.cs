/// <summary>
/// An IEnableable whose Enabled is fixed at false.
/// </summary>
internal class AlwaysOff : IEnableable
{
    public bool Enabled
    {
        get { return false; }
    }
}
