/*
 * Value structs carry the axis control's layout data: a single-entry key and result for computed
 * tick values, a layout snapshot of bounds, range, largest label size and labels, and per-label
 * value, text, measured size and offsets inside the content area. Both constructors store
 * range.Clone(), not the passed object.
 */
namespace Converters
{
    using System.Drawing;
    using System.Text;

    using BrivaVik.Ranges;

    internal struct TickCache
    {
        public RangeD Range;
        public int MaxCount;
        public double[] Numbers;

        public TickCache(RangeD range, int maxCount, double[] numbers)
        {
            Range = range.Clone();
            MaxCount = maxCount;
            Numbers = numbers;
        }
    }

    internal struct AxisLayout
    {
        public Rectangle Bounds;
        public RangeD Range;
        public Size TextBlockSize;
        public TickLabel[] Labels;

        public AxisLayout(Rectangle bounds, RangeD range)
        {
            Bounds = bounds;
            Range = range.Clone();
            TextBlockSize = Size.Empty;
            Labels = null;
        }
    }

    internal struct TickLabel
    {
        public double Value;
        public string Text;
        public Size TextSize;
        public int OffsetX;
        public int OffsetY;

        /// <summary>
        /// Formats as =OffsetY:OffsetX(Text), for example =134:25(25).
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(64);
            sb.Append('=');
            sb.Append(OffsetY);
            sb.Append(':');
            sb.Append(OffsetX);
            sb.Append('(');
            sb.Append(Text);
            sb.Append(')');
            return sb.ToString();
        }
    }
}
