/// <summary>
/// Immutable holder for two unsigned integers, set once in the constructor and exposed read-only.
/// </summary>
internal class UintPair
{
    private readonly uint first;

    private readonly uint second;

    internal UintPair(uint first, uint second)
    {
        this.first = first;
        this.second = second;
    }

    public uint First => first;

    public uint Second => second;
}
