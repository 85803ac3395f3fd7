/*
 * Parses loose boolean text, adding 1 and 0 to what bool.TryParse accepts.
 */
namespace QuavoRix
{
    public static class BooleanTools
    {
        /// <summary>
        /// Accepts "true"/"false" in any case, and the numbers 1 and 0.
        /// </summary>
        public static bool TryParseAsBoolean(string text, out bool value)
        {
            // bool.TryParse already ignores case and surrounding white space, and it fails on
            // null.
            if (bool.TryParse(text, out value))
                return true;

            // Null falls through to the default case via the null-conditional; other numbers such
            // as "2" or "01" fail and leave value false.
            switch (text?.Trim())
            {
                case "1":
                    value = true;
                    return true;
                case "0":
                    value = false;
                    return true;
                default:
                    value = false;
                    return false;
            }
        }
    }
}
