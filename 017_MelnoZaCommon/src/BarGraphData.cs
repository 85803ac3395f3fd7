/*
 * Holds the data for one bar of a graph: a main value and caption, an optional second value with
 * its width, two colours, a min/max range, a variation range, two counters and free-form
 * annotations. Every public constructor chains down to the private (value, name) constructor,
 * which runs first and sets the defaults. Each layer above it then overwrites only the fields it
 * takes. Most properties have private setters and are fixed once built, and SmallCaption is the
 * only member that raises Changed. The non-generic subclass fixes Tag's type to object and
 * forwards each constructor unchanged.
 */
using BrivaVik;
using BrivaVik.Ranges;
using MelnoZa.Common.Properties;
using System;
using System.Drawing;

namespace MelnoZa.Common
{
    public class BarGraphData : BarGraphData<object>
    {
        public BarGraphData(double value, string name, Color color)
            : base(value, name, color)
        { }
        
        public BarGraphData(double value, string name, Color color, RangeD range)
            : base(value, name, color, range)
        { }

        public BarGraphData(double value, string name, Color color, RangeD range, int counter, int counterOver)
            : base(value, name, color, range, counter, counterOver)
        {
        }

        public BarGraphData(double value, RangeD variation, string name, Color color, RangeD range, int counter, int counterOver)
            : base(value, variation, name, color, range, counter, counterOver)
        {

        }

        public BarGraphData(double value, double valueWidth, double value2, string name, Color color, Color color2, RangeD minMax, int counter, int counterOver)
            : base(value, valueWidth, value2, name, color, color2, minMax, counter, counterOver)
        {
        }

        public BarGraphData(double value, double valueWidth, double value2, RangeD variation, string name, Color color, Color color2, RangeD range, int counter, int counterOver)
            : base(value, valueWidth, value2, variation, name, color, color2, range, counter, counterOver)
        {

        }
    }
    public class BarGraphData<T> : IChangeable
    {
        /// <summary>
        /// Starting value for both Color and Color2, so constructors that take no second colour
        /// leave Color2 red.
        /// </summary>
        readonly static Color DefaultColor = Color.Red;

        public BarGraphData(double value, string name, Color color)
            : this(value, name)
        {
            Color = color;
        }

        public BarGraphData(double value, string name, Color color, RangeD range)
            : this(value, name)
        {
            Color = color;
            MinMaxRange = range;
        }

        /// <summary>
        /// Chains through the range constructor, then replaces the default counters (CounterOver
        /// 100, CounterValue 200) with the given ones.
        /// </summary>
        public BarGraphData(double value, string name, Color color, RangeD range, int counter, int counterOver)
            : this(value, name, color, range)
        {
            CounterOver = counterOver;
            CounterValue = counter;
        }

        /// <summary>
        /// Unless this constructor or the ten-argument one is used, Variation stays at its type's
        /// default value.
        /// </summary>
        public BarGraphData(double value, RangeD variation, string name, Color color, RangeD range, int counter, int counterOver)
            : this(value, name, color, range)
        {
            Variation = variation;
            CounterOver = counterOver;
            CounterValue = counter;
        }

        /// <summary>
        /// Gets range and counters through the six-argument constructor, so only width, second
        /// value and Color2 are set here.
        /// </summary>
        public BarGraphData(double value, double valueWidth, double value2, string name, Color color, Color color2, RangeD minMax, int counter, int counterOver)
            : this(value, name, color, minMax, counter, counterOver)
        {
            ValueWidth = valueWidth;
            Value2 = value2;
            Color2 = color2;
        }

        /// <summary>
        /// Sets the same fields as the nine-argument constructor plus Variation, but assigns the
        /// counters itself instead of chaining through the counter constructor.
        /// </summary>
        public BarGraphData(double value, double valueWidth, double value2, RangeD variation, string name, Color color, Color color2, RangeD range, int counter, int counterOver)
            : this(value, name, color, range)
        {
            Variation = variation;
            ValueWidth = valueWidth;
            Value2 = value2;
            Color2 = color2;
            CounterOver = counterOver;
            CounterValue = counter;
        }


        /// <summary>
        /// Defaults: BarColor is CornflowerBlue with alpha 155 of 255 (about 61% opaque),
        /// MinMaxRange spans 0 to 1, ValueWidth is 1, and CounterValue (200) starts above
        /// CounterOver (100).
        /// </summary>
        BarGraphData(double value, string name)
        {
            this.CounterOver = 100;
            this.CounterValue = 200;
            BarColor = Color.FromArgb(155, Color.CornflowerBlue);
            ShowMinMaxLegend = true;
            MinMaxRange = new RangeD(0, 1);
            Color2 = DefaultColor;
            Color = DefaultColor;
            ValueWidth = 1;
            Value = value;
            Caption = name;
        }

        /// <summary>
        /// Raised only from the SmallCaption setter, with this instance as sender.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Slot for caller data of type T, which this class never reads.
        /// </summary>
        public T Tag { get; set; }

        public double Value { get; private set; }

        public double Value2 { get; private set; }

        public double ValueWidth { get; private set; }

        public RangeD Variation { get; private set; }

        public string Caption { get; private set; }
        string _smallCaption;
        public string SmallCaption
        {
            get
            {
                return _smallCaption;
            }
            // A value equal to Caption is ignored and is neither stored nor announced, while any
            // other value is stored and raises Changed.
            set
            {
                if (this.Caption != value)
                {
                    _smallCaption = value;
                    this.OnChanged_Invoke(this, new EventArgs());
                }
            }
        }        

        public Color Color { get; private set; }

        public Color Color2 { get; private set; }

        public RangeD MinMaxRange { get; private set; }

        public bool ShowMinMaxLegend { get; private set; }
        public Color BarColor { get; private set; }

        public int CounterValue { get; private set; }

        public int CounterOver { get; private set; }

        public int Group { get; set; }

        /// <summary>
        /// Plain backing field, so changing IsMathResult raises no Changed event.
        /// </summary>
        bool isMathResult = false;
        public bool IsMathResult { get => isMathResult; set => isMathResult = value; }

        public string TooltipHeader { get; set; }

        public string Notes { get; set; }

        bool _isMic = false;
        public bool IsMic { get => _isMic; set => _isMic = value; }

        public override string ToString()
        {
            // Passes Caption, Value and Color as format arguments 0, 1 and 2 to a resource format
            // string, so the text shown depends on that resource.
            return string.Format(Resources.BarGraphData_CapVal, Caption, Value, Color);
        }

        void OnChanged_Invoke(object s, EventArgs e)
        {
            // With no subscribers the null-conditional call does nothing. An exception from a
            // handler is swallowed, so the setter that raised the event still completes, though
            // handlers after the failing one in the invocation list are not called.
            try
            {
                this.Changed?.Invoke(s, e);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
