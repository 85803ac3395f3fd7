/*
 * Holds one channel as its position index, a character tag and an enabled flag derived from the
 * tag. Equality and the hash code use all three values.
 */
namespace MelnoZa.Common
{
    public class Channel
    {
        #region public

        public Channel(int index, char c)
        {
            Index = index;
            // '-' marks a disabled channel; the character is still kept as the tag.
            Enabled = c != '-';
            Tag = c;
        }

        public bool Enabled { get; set; }
        public char Tag { get; set; }
        public int Index { get; set; }

        public override bool Equals(object obj)
        {
            var toOther = obj as Channel;
            if (toOther == null)
            {
                return false;
            }
            bool ret = toOther.Index == Index &&
                       toOther.Enabled == Enabled &&
                       toOther.Tag == Tag;

            return ret;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Standard multiply-and-add combination; unchecked lets the products wrap around
                // instead of throwing.
                int hashCode = -1601249132;
                hashCode = hashCode * -1521134295 + Enabled.GetHashCode();
                hashCode = hashCode * -1521134295 + Tag.GetHashCode();
                hashCode = hashCode * -1521134295 + Index.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }
}
