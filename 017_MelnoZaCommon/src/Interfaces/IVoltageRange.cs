/*
 * One selectable voltage range: index, numeric range and label, writable as XML.
 */
using BrivaVik.Ranges;
using System.Xml;

namespace MelnoZa.Common.Interfaces
{
    public interface IVoltageRange
    {
        int Index { get; set; }
        RangeD Range { get; set; }
        string Text { get; set; }
        void SaveXml(XmlWriter xmlWriter);
    }
}
