namespace NorleFen
{
    /// <summary>A type that can make a copy of itself sharing no mutable state with the original.</summary>
    public interface IDeepCopy<out T>
    {
        T DeepCopy();
    }
}
