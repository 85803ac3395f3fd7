/*
 * Converts enum values to and from display strings taken from each member's DescriptionAttribute,
 * and falls back to the member name when a member has none. ConvertTo turns an enum value, or a
 * member name given as a string, into its description. ConvertFrom maps a description or a member
 * name back to the enum value, using the enum type stored at construction. Any other input goes to
 * the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace MelnoZa.Common
{
    public class EnumDescConverter : EnumConverter
    {
        /// <summary>
        /// Enum type given to the constructor; it is needed because string inputs carry no type of
        /// their own.
        /// </summary>
        private readonly Type _enumType;

        public EnumDescConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var valueEnum = value as Enum;

            if (valueEnum != null && destinationType == typeof(string))
            {
                return GetEnumDescription(valueEnum);
            }

            var valueStr = value as string;

            if ((valueStr != null) && (destinationType == typeof(string)))
            {
                return GetEnumDescription(_enumType, valueStr);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var strValue = value as string;

            if (strValue != null)
            {
                return GetEnumValue(_enumType, strValue);
            }

            var enumValue = value as Enum;

            if (enumValue != null)
            {
                // An enum passed in comes back as its description string, not as an enum value.
                return GetEnumDescription(enumValue);
            }

            return base.ConvertFrom(context, culture, value);
        }

        private static string GetEnumDescription(Enum enumObj)
        {
            // Only the first DescriptionAttribute is used, and inherited attributes are not
            // searched.
            DescriptionAttribute[] attribArray = (DescriptionAttribute[])(enumObj.GetType().GetField(enumObj.ToString())).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }

            return attribArray[0].Description;
        }

        private static string GetEnumDescription(Type type, string name)
        {
            DescriptionAttribute[] attribArray = (DescriptionAttribute[])type.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attribArray.Length == 0)
            {
                return name;
            }

            return attribArray[0].Description;
        }

        /// <summary>
        /// Scans the fields in reflection order and returns the first one whose description or name
        /// equals str exactly, matching case. For a member Fast described as "High speed", both
        /// "High speed" and "Fast" give Fast, while "x" is returned unchanged as a string.
        /// </summary>
        private static object GetEnumValue(Type type, string str)
        {
            foreach (FieldInfo field in type.GetFields())
            {
                DescriptionAttribute[] attribArray = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attribArray.Length > 0 && attribArray[0].Description == str)
                {
                    return field.GetValue(field.Name);
                }

                if (field.Name == str)
                {
                    return field.GetValue(field.Name);
                }
            }

            return str;
        }
    }
}
