namespace Velbebex.Common.Types
{
    /// <summary>
    /// How two values are compared.
    /// </summary>
    public enum ComparisonKind
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
    }
}
