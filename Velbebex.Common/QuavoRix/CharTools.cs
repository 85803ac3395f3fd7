namespace QuavoRix
{
    public static class CharTools
    {
        public static bool IsNot0To9(char c)
            => c < '0' || c > '9';

        /// <summary>
        /// True for anything but a letter A to Z in either case.
        /// </summary>
        public static bool IsNotAToZ(this char c)
            => !IsUppercaseAToZ(c) && (c < 'a' || c > 'z');

        public static bool IsUppercaseAToZ(char c)
            => c >= 'A' && c <= 'Z';

        /// <summary>
        /// A or a gives 0, Z or z gives 25; any other character gives -1.
        /// </summary>
        public static int ZeroBasedLetterIndex(this char c)
        {
            if (IsUppercaseAToZ(c))
                return c - 'A';
            if (c >= 'a' && c <= 'z')
                return c - 'a';
            return -1;
        }

        public static bool IsWhiteSpace(char c)
            => char.IsWhiteSpace(c);

        /// <summary>
        /// True for the 7-bit ASCII characters 0 to 127.
        /// </summary>
        public static bool IsAscii(this char c)
            => c <= '\u007f';
    }
}
