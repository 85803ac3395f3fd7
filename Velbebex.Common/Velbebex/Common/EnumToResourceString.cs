using System;
using System.Linq;
using System.Resources;

namespace Velbebex.Common
{
    /// <summary>
    /// Display strings for the members of an enum, each read from the resource named after the
    /// enum type and the member (e.g. "EnginePositionFront"); a member without such a resource
    /// shows its own name.
    /// </summary>
    public class EnumToResourceString
    {
        private readonly Type _enumType;
        private readonly Enum[] _values;
        private readonly string[] _names;

        private EnumToResourceString(Type enumType, Func<string, string> lookup)
        {
            if (!enumType.IsEnum)
                throw new ArgumentException(enumType.FullName + " is not an enum type.", nameof(enumType));
            _enumType = enumType;
            _values = Enum.GetValues(enumType).Cast<Enum>().ToArray();
            _names = _values.Select(v => lookup(enumType.Name + v) ?? v.ToString()).ToArray();
        }

        /// <summary>Reads the strings from the program's resources (<see cref="AppResources"/>).</summary>
        public static EnumToResourceString AutoGenerate(Type enumType)
        {
            return new EnumToResourceString(enumType, key => AppResources.GetString(key, true, false));
        }

        /// <summary>Reads the strings from <paramref name="resources"/>.</summary>
        public static EnumToResourceString AutoGenerate(ResourceManager resources, Type enumType)
        {
            return new EnumToResourceString(enumType, key => resources.GetString(key));
        }

        /// <summary>The display strings of all members, in the enum's order.</summary>
        public string[] GetNames()
        {
            return (string[])_names.Clone();
        }

        /// <summary>The display string of <paramref name="value"/>.</summary>
        public string GetResource(Enum value)
        {
            int index = Array.IndexOf(_values, value);
            return index < 0 ? value.ToString() : _names[index];
        }

        /// <summary>
        /// The member whose display string (or, failing that, name) is <paramref name="name"/>;
        /// null when none is.
        /// </summary>
        public object FindKey(string name)
        {
            int index = Array.IndexOf(_names, name);
            if (index >= 0)
                return _values[index];
            return Enum.GetNames(_enumType).Contains(name) ? Enum.Parse(_enumType, name) : null;
        }
    }
}
