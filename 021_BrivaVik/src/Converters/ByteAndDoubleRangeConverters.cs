/*
 * Lets a property grid show a RangeB or a RangeD as text and accept edited text back. Both classes
 * map a string in the "[low:high]" form to the matching Parse method and map a value out through
 * its ToString. Any other source or target type goes to ExpandableObjectConverter, which also lets
 * the grid expand the value into its Low, High and Length properties.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace Converters {
    internal class ByteRangeConverter : ExpandableObjectConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            if (destType == typeof(string)) return true;
            return base.CanConvertTo(context, destType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            // Only an actual RangeB is turned into text. Any other value with a string target goes
            // to the base converter.
            if (destType == typeof(string))
                if (value is BrivaVik.Ranges.RangeB)
                    return value.ToString();
            return base.ConvertTo(context, culture, value, destType);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Malformed text reaches the exception thrown by RangeB.Parse, which the property grid
            // receives as a failed edit.
            if (value is string)
                return BrivaVik.Ranges.RangeB.Parse((string)value);
            return base.ConvertFrom(context, culture, value);
        }
    }
    internal class DoubleRangeConverter : ExpandableObjectConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            if (destType == typeof(string)) return true;
            return base.CanConvertTo(context, destType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            // ToString here comes from the Range base class, since RangeD does not override it.
            if (destType == typeof(string))
                if (value is BrivaVik.Ranges.RangeD)
                    return value.ToString();
            return base.ConvertTo(context, culture, value, destType);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Parsing follows RangeD.Parse, so reversed limits in the text come back swapped into
            // order.
            if (value is string)
                return BrivaVik.Ranges.RangeD.Parse((string)value);
            return base.ConvertFrom(context, culture, value);
        }
    }
}
