using System;
using System.ComponentModel;

namespace QuavoRix
{
    public static class EnumTools
    {
        /// <summary>
        /// The text of the member's [Description] attribute, or the member's name (or number, for a
        /// value with no member) when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute description)
                return description.Description;
            return name;
        }

        /// <summary>
        /// True when the number is the value of a member of the enum.
        /// </summary>
        public static bool CastsToValidEnumValue<TEnum>(int value) where TEnum : struct
            => Enum.IsDefined(typeof(TEnum), Enum.ToObject(typeof(TEnum), value));
    }
}
