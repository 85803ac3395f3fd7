/*
 * Lets a property grid show a SimpleLabelConfig as one line holding the label's text, while
 * ExpandableObjectConverter still lets it expand into its child properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Converters
{
    internal class SimpleLabelConfigConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Any other value or target type falls through to the base conversion, and a
                // config whose label text is null yields null.
                if (value is SimpleControls.SimpleLabelConfig)
                {
                    return ((SimpleControls.SimpleLabelConfig)value).Text;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
