using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

using BrivaVik.Ranges;

namespace Converters
{
	/// <summary>
	/// Provides a type converter to convert RangeSB values to and from strings.
	/// </summary>
	internal class RangeSByteConverter : ExpandableObjectConverter {

		/// <summary>
		/// Overrides CanConvertTo.  Returns true for strings.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="destinationType">Destination type</param>
		/// <returns>True if string; otherwise the base result</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			// String support lets a property editor show and edit the range as "[low,high]" text.
			if (destinationType == typeof(string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Overrides ConvertTo.  Converts a range to its string form.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="culture">Culture</param>
		/// <param name="value">Value</param>
		/// <param name="destinationType">Destination type</param>
		/// <returns>Converted value</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				// Other value types, and other destination types, go to the base converter, which
				// also lists Low, High and Length as child rows.
				if (value is BrivaVik.Ranges.RangeSB) {
					return value.ToString();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		/// <summary>
		/// Returns true if this converter can convert from the given source type.
		/// </summary>
		/// <param name="context">Describes the design-time container</param>
		/// <param name="sourceType">Source type</param>
		/// <returns>True if can convert from source type; otherwise false</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		
		/// <summary>
		/// Parses a string into a range.
		/// </summary>
		/// <param name="context">Describes the design-time container</param>
		/// <param name="culture">Culture info</param>
		/// <param name="value">Value to convert</param>
		/// <returns>Converted value</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if (value is string) {
				// The culture argument is ignored, because Parse uses the current culture.
				// Malformed or out-of-range text throws from Parse.
				return BrivaVik.Ranges.RangeSB.Parse((string)value);
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
