using System;
using System.Xml;

namespace QuavoRix
{
    public static class XmlTools
    {
        /// <summary>
        /// The first child element, in document order, that matches; with recursive set, the
        /// children's descendants are searched too (depth first). Null when none matches.
        /// </summary>
        public static XmlElement FindFirstChildElementWhere(this XmlNode node, Func<XmlElement, bool> predicate, bool recursive)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement element)
                {
                    if (predicate(element))
                        return element;

                    if (recursive)
                    {
                        var found = element.FindFirstChildElementWhere(predicate, true);
                        if (found != null)
                            return found;
                    }
                }
            }
            return null;
        }

        public static bool HasChildElements(this XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                    return true;
            }
            return false;
        }
    }
}
