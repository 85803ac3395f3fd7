/*
 * Static helpers that read typed values and nodes from an XmlNode tree by XPath, and write
 * elements through an XmlWriter. They can also embed an object serialized with XmlSerializer and
 * read it back. The node readers return the given default or null when the root or the node is
 * missing.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace MelnoZa.Common
{
	public static class XmlHelper
	{
		#region Public Methods

		public static T ReadNode<T>(XmlNode rootNode, string xpath, T defaultValue)
			where T : IConvertible
		{
			XmlNode node = rootNode == null ? null : rootNode.SelectSingleNode(xpath);

			if(node != null)
			{
				// For double targets only, commas are replaced with dots and written back into the
				// node, so the source document itself changes. For example, "1,5" becomes "1.5"
				// and parses as 1.5.
				if(Type.GetTypeCode(typeof(T)) == TypeCode.Double)
				{
					// swap "comma" decimal symbol for "."
					node.InnerText = node.InnerText.Replace(',', '.');
				}
			}

			// A node that is missing or empty gives the default. Text that cannot be converted
			// makes Convert.ChangeType throw; numbers are read with the invariant culture.
			return ((node == null) || (string.IsNullOrEmpty(node.InnerText)))
				? defaultValue
				: (T)Convert.ChangeType(node.InnerText, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public static XmlNodeList ReadNodes(XmlNode rootNode, string xpath)
		{
			return (rootNode == null) ? null : rootNode.SelectNodes(xpath);
		}

		/// <summary>
		/// Unlike ReadNode, no comma swap is done and no culture is passed, so Convert.ChangeType
		/// parses with the current culture.
		/// </summary>
		public static T ReadCurrentNode<T>(XmlNode node, T defaultValue)
			where T : IConvertible
		{
			return ((node == null) || (string.IsNullOrEmpty(node.InnerText)))
			       	? defaultValue 
			       	: (T)Convert.ChangeType(node.InnerText, typeof(T));
		}

		public static XmlNode GrabNode(XmlNode rootNode, string xpath)
		{
			return (rootNode == null) ? null : rootNode.SelectSingleNode(xpath);
		}

		/// <summary>
		/// The xpath argument is used as the element name, and value.ToString() as its text.
		/// </summary>
		public static void WriteNode<T>(XmlWriter writer, string xpath, T value)
		{
			writer.WriteElementString(xpath, value.ToString());
		}
		
		public static void WriteStartNode(XmlWriter writer, string tag)
		{
			writer.WriteStartElement(tag);
		}
		
		public static void WriteEndNode(XmlWriter writer)
		{
			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes value into a memory buffer without an XML declaration and with an empty
		/// namespace mapping, so no xmlns attributes are emitted. It then writes that markup raw
		/// inside a new element named tag.
		/// </summary>
		public static void WriteWithXmlSerializer<T>(XmlWriter writer, string tag, T value)
		{
			var ms = new MemoryStream();
			var msw = XmlWriter.Create(
				ms, new XmlWriterSettings
				{
					OmitXmlDeclaration = true,
				});

			var ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty);

			var xs = new XmlSerializer(typeof(T));
			xs.Serialize(msw, value, ns);

			ms.Position = 0;
			var sr = new StreamReader(ms);

			writer.WriteStartElement(tag);
			writer.WriteRaw(sr.ReadToEnd());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes the inner XML of the node at xpath, which holds the element written by
		/// WriteWithXmlSerializer.
		/// </summary>
		public static T ReadWithXmlSerializer<T>(XmlNode rootNode, string xpath)
		{
			var deserializer = new XmlSerializer(typeof(T));
			var str = GrabNode(rootNode, xpath).InnerXml;

			var rdr = new StringReader(str);
			return (T)deserializer.Deserialize(rdr);
		}
		#endregion
	}
}
