/*
 * Defines a mutable, closed interval of doubles that keeps low <= high and raises Changed when its
 * limits are set through the Low and High setters or Set. The arithmetic operators, Parse and Load
 * all build new instances through the (double,double) constructor or the binary reader. Save and
 * Load write and read the same two doubles, low then high. The protected
 * getLow/setLow/getHigh/setHigh and clone overrides give the Range base class raw field access.
 * The nested Comparisons class supplies sort orders.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.IO;

namespace BrivaVik.Ranges {
    [TypeConverterAttribute(typeof(Converters.DoubleRangeConverter))]
    public class RangeD : Range, IChangeable {
        /// <summary>
        /// Kept with low &lt;= high by the constructors, setters and Set; setLow and setHigh bypass
        /// that.
        /// </summary>
        protected double low;
        protected double high;

        public static bool operator ==(RangeD r0, RangeD r1) {
            // Casting to object forces reference comparison, so this operator is not called
            // recursively; two nulls compare equal here.
            if ((object)r0 == (object)r1) return true;
            if ((object)r0 == null) return false;
            if ((object)r1 == null) return false;
            if (r0.low != r1.low) return false;
            if (r0.high != r1.high) return false;
            return true;
        }
        public static bool operator !=(RangeD r0, RangeD r1) {
            if ((object)r0 == (object)r1) return false;
            if ((object)r0 == null) return true;
            if ((object)r1 == null) return true;
            if (r0.low != r1.low) return true;
            if (r0.high != r1.high) return true;
            return false;
        }
        /// <summary> Creates new RangeD shifted by d </summary>
        public static RangeD operator +(RangeD r, double d) { return new RangeD(r.low + d, r.high + d); }
        /// <summary> Creates new RangeD shifted by d </summary> 
        public static RangeD operator +(double d, RangeD r) { return new RangeD(r.low + d, r.high + d); }
        /// <summary> Creates new RangeD shifted by d </summary>
        public static RangeD operator -(RangeD r, double d) { return new RangeD(r.low - d, r.high - d); }
        /// <summary> Creates new RangeD multiplied by d </summary>
        public static RangeD operator *(RangeD r, double d) { return new RangeD(r.low * d, r.high * d); }
        /// <summary> Creates new RangeD multiplied by d </summary> 
        public static RangeD operator *(double d, RangeD r) { return new RangeD(r.low * d, r.high * d); }
        /// <summary> Creates new RangeD divided by d </summary>
        public static RangeD operator /(RangeD r, double d) { return new RangeD(r.low / d, r.high / d); }

        /// <summary>
        /// Compares any IRange by its double Low and High, so a RangeD equals a RangeB with the
        /// same integer limits.
        /// </summary>
        public static bool operator ==(RangeD r0, IRange r1) {
            if ((object)r0 == (object)r1) return true;
            if ((object)r0 == null) return false;
            if (r1 == null) return false;
            if (r0.low != r1.Low) return false;
            if (r0.high != r1.High) return false;
            return true;
        }
        public static bool operator !=(RangeD r0, IRange r1) {
            if ((object)r0 == (object)r1) return false;
            if ((object)r0 == null) return true;
            if (r1 == null) return true;
            if (r0.low != r1.Low) return true;
            if (r0.high != r1.High) return true;
            return false;
        }

        /// <summary>
        /// Each cast truncates toward zero, e.g. [1.7:3.9] becomes limits (1, 3) before the target
        /// constructor runs.
        /// </summary>
        public static explicit operator RangeS(RangeD r) { return new RangeS((short)r.low, (short)r.high); }
        public static explicit operator RangeI(RangeD r) { return new RangeI((int)r.low, (int)r.high); }
        public static explicit operator RangeF(RangeD r) { return new RangeF((float)r.low, (float)r.high); }

        /// <summary> Returns RangeD([NaN:NaN]) </summary>
        public static RangeD NaN { get { return new RangeD(double.NaN, double.NaN); } }

        /// <summary> Creates an instance from the given string representation e.g. "[100.0:1000.0]" </summary>
        public static RangeD Parse(string str) {
            // An empty or all-whitespace string fails at str[0] with an index exception rather
            // than the message below.
            str = str.Trim();
            if (str[0] == '[')
                if (str[str.Length - 1] == ']') {
                    string inner = RemoveBrackets(str);
                    // Exactly one ':' is required: "[1:2:3]" gives three parts and falls through
                    // to the throw. Negative values such as "[-5:3]" still split cleanly, and
                    // reversed limits like "[5:1]" are swapped by the constructor. double.Parse
                    // uses the current culture for the decimal separator.
                    string[] strs = inner.Split(new char[] { ':' });
                    if (strs.Length == 2)
                        return new RangeD(double.Parse(strs[0]), double.Parse(strs[1]));
                }

            throw new System.Exception("Unable to parse a " + typeof(RangeI).Name + " from '" + str + "'. Please ensure instance complies with '[double:double]' ");
        }
        /// <summary>
        /// Reads the same layout that Save writes, so a Save followed by a Load gives back the same
        /// limits.
        /// </summary>
        public static RangeD Load(System.IO.BinaryReader br) {
            return new RangeD(br);
        }
        private static string RemoveBrackets(string a) {
            if (a.Length > 0)
                if (a[0] == '[')
                    if (a[a.Length - 1] == ']')
                        return a.Substring(1, a.Length - 2);
            return a;
        }

        /// <summary> Low limit </summary>
        [Browsable(true), Description("Low limit of the range"),]
        public double Low {
            get { return low; }
            set {
                // If the new low passes high, high is pushed up so the old length is kept. For
                // example, [0:10] with Low = 15 gives oldRange 10 and high 25, so the result is
                // [15:25].
                if (low != value) {
                    double oldRange = high - low;
                    low = value;
                    if (high < low) high = low + oldRange;
                    OnChanged(this, null);
                }
            }
        }

        /// <summary> High limit </summary>
        [Browsable(true), Description("High limit of the range"),]
        public double High {
            get { return high; }
            set {
                // If the new high drops below low, low is pulled down by the old length. For
                // example, [0:10] with High = -5 gives low = -15, so the result is [-15:-5].
                if (high != value) {
                    double oldRange = high - low;
                    high = value;
                    if (high < low) low = high - oldRange;
                    OnChanged(this, null);
                }
            }
        }

        /// <summary>
        ///  Length between high and low limits
        /// NOTE: Setting moves only the high limit.
        /// </summary>
        [Browsable(true), Description("Length of the range"),]
        public double Length {
            get { return high - low; }
            set {
                // Only negative values are rejected, so a length of zero makes a single-point
                // range.
                if (value < 0)
                    throw new System.ArgumentOutOfRangeException("value", "Length must be greater than zero");
                high = low + value;
            }
        }

        /// <summary>
        /// A parameterless instance starts as the unit range [0:1].
        /// </summary>
        public RangeD() {
            low = 0;
            high = 1;
        }
        public RangeD(RangeD r) {
            if (r == null) throw new System.ArgumentNullException("r");
            low = r.low;
            high = r.high;
        }
        /// <summary>
        /// The limits are copied as given, without the swap that the (double,double) constructor
        /// does.
        /// </summary>
        public RangeD(IRange r) {
            if (r == null) throw new System.ArgumentNullException("r");
            low = r.Low;
            high = r.High;
        }
        public RangeD(double low, double high) {
            if (low > high) { this.low = high; this.high = low; }
            else { this.low = low; this.high = high; }
        }
        /// <summary>
        /// Unlike the public constructors, reversed limits in the stream throw instead of being
        /// swapped.
        /// </summary>
        protected RangeD(System.IO.BinaryReader br) {
            double low = br.ReadDouble();
            double high = br.ReadDouble();
            if (low > high) throw new System.Exception("Low limit is greater than High limit for an instance of " + GetType().Name + "!");
            this.low = low; this.high = high;
        }

        /// <summary> Clones as a RangeD </summary>
        public RangeD Clone() { return (RangeD)clone(); }

        /// <summary> True if value is in range </summary>
        public override bool Includes(double value) {
            if (value > high) return false;
            if (value < low) return false;
            return true;
        }

        /// <summary>
        /// Sets the range between 2 ranges, firing a changed event when necessary
        /// </summary>
        public void Set(RangeD r) {
            Set(r.low, r.high);
        }
        /// <summary>
        /// Sets the range between 2 values, firing a changed event when necessary.
        /// </summary>
        public void Set(double low, double high) {
            bool triggerChangedEvent = false;

            // Reversed arguments recurse once with the order swapped, so the checks below always
            // see low <= high.
            if (high < low) { Set(high, low); return; }
            if (this.low != low) { this.low = low; triggerChangedEvent = true; }
            if (this.high != high) { this.high = high; triggerChangedEvent = true; }
            // Changed fires at most once, even when both limits change, and not at all if neither
            // differs.
            if (triggerChangedEvent == true) OnChanged(this, null);
        }

        public override bool Equals(object obj) {
            // Uses double.Equals, so two NaN ranges compare equal here, while the == operator
            // treats them as unequal.
            RangeD r = obj as RangeD;
            if (r != null) {
                if (this.low.Equals(r.low) == false) return false;
                if (this.high.Equals(r.high) == false) return false;
            }
            else return false;
            return true;
        }

        public void Save(System.IO.BinaryWriter bw) {
            if (low > high) throw new System.Exception("Low limit is greater than High limit for an instance of " + GetType().Name + "!");
            bw.Write(low);
            bw.Write(high);
        }

        /// <summary>
        /// Returns the product of the limits as hash code
        /// </summary>
        public override int GetHashCode() { return (int)(low * high); }

        protected override object clone() { return new RangeD(this); }

        protected override double getLow() { return low; }
        /// <summary>
        /// These write the field directly, with no reordering and no Changed event.
        /// </summary>
        protected override void setLow(double v) { low = v; }

        protected override double getHigh() { return high; }
        protected override void setHigh(double v) { high = v; }

        protected virtual void OnChanged(object sender, EventArgs args) {
            // Any exception thrown by a handler is caught and discarded, so a failing subscriber
            // never propagates out of a setter or Set.
            try { if (Changed != null) Changed(sender, args); } catch (Exception) { }
        }
        public event EventHandler Changed;

        /// <summary> CompareTo() overloads for Array.Sort(), and Templated Collections.Sort() </summary>
        public static class Comparisons {
            /// <summary>
            /// Each method matches Comparison&lt;RangeD&gt;, so it can be passed straight to
            /// Array.Sort or List&lt;RangeD&gt;.Sort. The Descending forms swap the operands.
            /// </summary>
            public static int ByLowAscending(RangeD r0, RangeD r1) { return r0.Low.CompareTo(r1.Low); }
            public static int ByLowDescending(RangeD r0, RangeD r1) { return r1.Low.CompareTo(r0.Low); }
            public static int ByHighAscending(RangeD r0, RangeD r1) { return r0.High.CompareTo(r1.High); }
            public static int ByHighDescending(RangeD r0, RangeD r1) { return r1.High.CompareTo(r0.High); }
            public static int ByLengthAscending(RangeD r0, RangeD r1) { return r0.Length.CompareTo(r1.Length); }
            public static int ByLengthDescending(RangeD r0, RangeD r1) { return r1.Length.CompareTo(r0.Length); }
        }
    }
}
