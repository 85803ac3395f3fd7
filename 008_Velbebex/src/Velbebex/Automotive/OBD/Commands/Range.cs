/*
 * Holds a fixed min and max of any IConvertible type and converts implicitly to a float range; no
 * order between the two is enforced.
 */
using System;

namespace Velbebex.Automotive.OBD.Commands
{
    public class Range<T> where T : IConvertible
    {
        private readonly T _min;
        private readonly T _max;

        public Range(T min, T max)
        {
            _min = min;
            _max = max;
        }

        public T Min
        {
            get { return _min; }
        }
        public T Max
        {
            get { return _max; }
        }

        // Casting operator
        public static implicit operator Range<float>(Range<T> range)
        {
            // Range<int>(0, 255) becomes Range<float>(0f, 255f); a value that cannot convert to
            // float throws from Convert.ToSingle.
            return new Range<float>(Convert.ToSingle(range.Min), Convert.ToSingle(range.Max));
        }
    }
}
