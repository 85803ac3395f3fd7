/*
 * Helpers for building XML in the ODS namespace and for mapping enums to ATFX names through
 * AtfxNameAttribute. GetEnumerationDefinition combines both to describe an enum type as an
 * application_enumeration.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AtfxTools
{
    public static class AtfxHelper
    {
        public static readonly XNamespace OdsNamespace = "http://www.asam.net/ODS/5.3.1/Schema";

        /// <summary>
        /// Null content items are dropped first, so callers can pass optional parts as null.
        /// </summary>
        public static XElement NewXElement(string elementName, params object[] content)
        {
            var filtered = content.Where(i => i != null).ToArray();
            return new XElement(OdsNamespace + elementName, filtered);
        }

        /// <summary>
        /// Looks up the enum member matching ToString. A value that is not a single declared
        /// member, or has no attribute, throws AtfxWriterException.
        /// </summary>
        public static string GetAtfxName(this Enum e)
        {
            var members = e.GetType().GetMember(e.ToString());
            if (members.Length != 0)
            {
                var attribute = members[0].GetCustomAttributes(typeof(AtfxNameAttribute))
                    .OfType<AtfxNameAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.NameInAtfxFile;
                }
            }

            throw new AtfxWriterException("No ATFX name found for " + e?.ToString());
        }

        public static string GetAtfxNameForEnumType(Type enumType)
        {
            var attribute = enumType.GetCustomAttributes(typeof(AtfxNameAttribute))
                .OfType<AtfxNameAttribute>().FirstOrDefault();
            if (attribute != null)
            {
                return attribute.NameInAtfxFile;
            }

            throw new AtfxWriterException("No ATFX name for type " + enumType.Name);
        }

        /// <summary>
        /// Emits each value's ATFX name and integer value; the (int) unboxing requires an int-based
        /// enum.
        /// </summary>
        public static XElement GetEnumerationDefinition(Type enumType)
        {
            var definition = NewXElement("application_enumeration",
                NewXElement("name", GetAtfxNameForEnumType(enumType)));
            foreach (var value in Enum.GetValues(enumType))
            {
                var name = GetAtfxName((Enum)value);
                var item = NewXElement("item",
                    NewXElement("name", name),
                    NewXElement("value", (int)value));
                definition.Add(item);
            }

            return definition;
        }
    }
}
