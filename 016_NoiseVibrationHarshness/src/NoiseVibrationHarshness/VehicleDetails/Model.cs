/*
 * Holds a vehicle's make, name, code and year, reads and writes the first three in binary or XML,
 * and raises ModelChanged when a field actually changes value. ReadBinary, ReadXml and CopyFrom
 * set suppressChangeEvents while they assign fields, so subscribers get one notification per load
 * instead of one per field.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace NoiseVibrationHarshness.VehicleDetails
{
	public class Model
	{
		private int year;

		private string make = string.Empty;

		private string name = string.Empty;

		private string code = string.Empty;

		/// <summary>
		/// While true, SetField still stores new values but does not raise ModelChanged.
		/// </summary>
		private bool suppressChangeEvents;

		private EventHandler modelChanged;

		public string Make
		{
			get
			{
				return make;
			}
			set
			{
				SetField(ref make, value);
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetField(ref name, value);
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
			private set
			{
				SetField(ref code, value);
			}
		}

		public int Year
		{
			get
			{
				return year;
			}
			set
			{
				SetField(ref year, value);
			}
		}

		public event EventHandler ModelChanged
		{
			add
			{
				// Lock-free add: combines the handler into a new delegate and swaps it in with
				// CompareExchange, retrying if another thread changed the list in between.
				EventHandler eventHandler = modelChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref modelChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = modelChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref modelChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public Model()
			: this("None", "NullModel", "NullModelCode")
		{
		}

		public Model(Model source)
			: this(source.Make, source.Name, source.Code)
		{
		}

		public Model(string make, string name, string code)
		{
			Make = make;
			Name = name;
			Code = code;
		}

		public Model(BinaryReader reader)
		{
			ReadBinary(reader);
		}

		public Model(XmlElement reader)
		{
			ReadXml(reader);
		}

		public void WriteBinary(BinaryWriter writer)
		{
			// The order make, name, code must match ReadBinary.
			writer.Write(Make);
			writer.Write(Name);
			writer.Write(Code);
		}

		public void ReadBinary(BinaryReader reader)
		{
			suppressChangeEvents = true;
			Make = reader.ReadString();
			Name = reader.ReadString();
			Code = reader.ReadString();
			// A single notification after all three fields, raised even if none of them changed.
			modelChanged?.Invoke(this, EventArgs.Empty);
			suppressChangeEvents = false;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("Make", Make);
			// Name goes under the element tag "Model", which is the same tag ReadXml reads back.
			writer.WriteElementString("Model", Name);
			writer.WriteElementString("ModelCode", Code);
		}

		public void ReadXml(XmlElement reader)
		{
			suppressChangeEvents = true;
			Make = GetChildText(reader, "Make");
			Name = GetChildText(reader, "Model");
			Code = GetChildText(reader, "ModelCode");
			modelChanged?.Invoke(this, EventArgs.Empty);
			suppressChangeEvents = false;
		}

		public void CopyFrom(Model source)
		{
			suppressChangeEvents = true;
			Make = source.Make;
			Name = source.Name;
			Code = source.Code;
			Year = source.Year;
			modelChanged?.Invoke(this, EventArgs.Empty);
			suppressChangeEvents = false;
		}

		private static string GetChildText(XmlElement element, string childName)
		{
			// A missing child element yields an empty string, which Powertrain.Validate then
			// reports as an empty field.
			XmlNode xmlNode = element.SelectSingleNode(childName);
			string text = string.Empty;
			if (xmlNode != null)
			{
				text = xmlNode.InnerText;
			}
			return text;
		}

		private void SetField<T>(ref T field, T value)
		{
			// A null current value always counts as a change, so assigning null over null still
			// stores it and raises the event. Otherwise the old value's Equals decides.
			if (field == null || !field.Equals(value))
			{
				field = value;
				if (!suppressChangeEvents)
				{
					modelChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
