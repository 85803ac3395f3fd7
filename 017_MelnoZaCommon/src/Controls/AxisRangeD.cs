/*
 * Scales a value from a RangeD onto integer slots 0 to size-1 of an axis, and tells whether a
 * value falls inside those slots.
 */
using BrivaVik.Ranges;

namespace MelnoZa.Common.Controls
{
    public class AxisRangeD
    {
        private readonly RangeD _range;
        private readonly uint _size;
        public AxisRangeD(RangeD range, uint size)
        {
            _range = range;
            _size = size;
        }
        public double Low { get { return _range.Low; } }
        public double Length { get { return _range.Length; } }

        public uint ConvertAxis(double value)
        {
            var cv = ((value - Low) / Length) * _size;
            // The cast truncates: with Low 10, Length 20 and size 100, the value 15.9 maps to 29.
            return (uint)cv;
        }

        public bool Contains(double value)
        {
            var cv = ((value - Low) / Length) * _size;
            return (cv >=0 && cv < _size);
        }
    }
}
