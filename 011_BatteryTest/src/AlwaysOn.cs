/// <summary>
/// An IEnableable whose Enabled is fixed at true.
/// </summary>
internal class AlwaysOn : IEnableable
{
    public bool Enabled
    {
        get { return true; }
    }
}
