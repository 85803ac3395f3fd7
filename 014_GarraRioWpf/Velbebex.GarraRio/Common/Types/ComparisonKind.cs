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

namespace Velbebex.Common.Types
{
    /// <summary>
    /// Numbers the views draw bitmaps with.
    /// </summary>
    public static class Literals
    {
        /// <summary>
        /// The smallest resolution and timeout: zero (a bitmap's dots per inch then default to 96;
        /// a lock is tried without waiting).
        /// </summary>
        public const double SMALLEST_NUMBER = 0;

        public const int SMALLEST_TIMEOUT = 0;

        public const int FOUR_BYTES_PER_PIXELS = 4;
    }
}
