/*
 * Bundles a model, engine, transmission and front and rear tires into one powertrain that can be
 * built, validated, copied and written to binary or XML. SubscribeToChanges routes the model,
 * engine and transmission change events, plus this class's own TireChanged, to OnComponentChanged,
 * which re-raises them as PowertrainChanged. The model, engine and transmission references are
 * fixed after construction; only their contents and the two tire references change.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using System.Linq;

namespace NoiseVibrationHarshness.VehicleDetails
{
	public class Powertrain : IPowertrain
	{
		private readonly Model model;

		private readonly IEngine engine;

		private readonly ITransmission transmission;

		private Tire frontTire;

		private Tire rearTire;

		private EventHandler powertrainChanged;

		/// <summary>
		/// Raised by SetTire when either tire reference is replaced. The powertrain subscribes to
		/// this event itself, so tire swaps also reach PowertrainChanged.
		/// </summary>
		private EventHandler tireChanged;

		public Model Model => model;

		public IEngine Engine => engine;

		public ITransmission Transmission => transmission;

		public Tire FrontTire
		{
			get
			{
				return frontTire;
			}
			set
			{
				SetTire(ref frontTire, value);
			}
		}

		public Tire RearTire
		{
			get
			{
				return rearTire;
			}
			set
			{
				SetTire(ref rearTire, value);
			}
		}

		public virtual PowertrainType Type => PowertrainType.Standard;

		public event EventHandler PowertrainChanged
		{
			add
			{
				EventHandler eventHandler = powertrainChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref powertrainChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = powertrainChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref powertrainChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public event EventHandler TireChanged
		{
			add
			{
				EventHandler eventHandler = tireChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref tireChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = tireChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref tireChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Builds new Model, Engine and Transmission objects from the source's parts. The tires go
		/// through the setters, but tireChanged has no handlers yet, so nothing is raised.
		/// </summary>
		public Powertrain(IPowertrain source)
		{
			model = new Model(source.Model);
			engine = new Engine(source.Engine);
			transmission = new Transmission(source.Transmission);
			FrontTire = source.FrontTire;
			RearTire = source.RearTire;
		}

		/// <summary>
		/// Uses the given parts as passed and assigns the tire fields directly, bypassing SetTire.
		/// </summary>
		public Powertrain(Model model, Engine engine, ITransmission transmission, Tire frontTire, Tire rearTire)
		{
			this.model = model;
			this.engine = engine;
			this.transmission = transmission;
			this.frontTire = frontTire;
			this.rearTire = rearTire;
			SubscribeToChanges();
		}

		public Powertrain(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
		{
			// Default parts: five gear ratios of 1 and end ratios 1, 1, 0, 0. Clones are passed so
			// the Transmission gets its own arrays.
			double[] gearRatios = new double[5]
			{
				1.0,
				1.0,
				1.0,
				1.0,
				1.0
			};
			double[] endGearRatios = new double[4]
			{
				1.0,
				1.0,
				0.0,
				0.0
			};
			model = new Model();
			engine = new Engine(EngineType.Diesel, 4, EngineConfiguration.Stright);
			transmission = new Transmission((double[])gearRatios.Clone(), (double[])endGearRatios.Clone(), "NullTransmissionCodeType", TransmissionGearType.Manual);
			frontTire = new Tire(tireCorrectionFactorsLookup);
			rearTire = new Tire(tireCorrectionFactorsLookup);
			SubscribeToChanges();
		}

		public Powertrain(BinaryReader reader, int minor, NvhFileVersion fileVersion, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
		{
			model = new Model(reader);
			engine = new Engine(reader, minor, fileVersion);
			transmission = new Transmission(reader, minor, fileVersion);
			// What is read depends on the minor version. A front tire is read from 8 on, with its
			// correction factor from 9; a rear tire is read from 10. Older files get default
			// tires, so minor 9 reads a front tire with its factor and creates a default rear.
			frontTire = ((minor >= 8) ? new Tire(reader, minor >= 9, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup));
			rearTire = ((minor >= 10) ? new Tire(reader, includeCorrectionFactor: true, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup));
			// For minor 8 to 10, pulley values follow the tires in the stream and are read into
			// the engine. From 11 on this block is skipped.
			if (minor >= 8 && minor < 11)
			{
				Engine.PulleyValues.ReadBinary(reader, fileVersion);
			}
			SubscribeToChanges();
		}

		public Powertrain(XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
		{
			model = new Model(reader);
			engine = new Engine(reader);
			transmission = new Transmission(reader);
			frontTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Front);
			rearTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Rear);
			SubscribeToChanges();
		}

		/// <summary>
		/// Returns the message for the first empty field, checking make, then name, then code.
		/// Otherwise it returns whatever the transmission's gear-ratio check returns.
		/// </summary>
		public virtual string Validate()
		{
			if (string.IsNullOrEmpty(Model.Make))
			{
				return Resources.Car_Validate_The_vehicle_make_field_is_empty;
			}
			if (string.IsNullOrEmpty(Model.Name))
			{
				return Resources.Car_Validate_The_vehicle_model_field_is_empty;
			}
			if (string.IsNullOrEmpty(Model.Code))
			{
				return Resources.Car_Validate_The_model_code_field_is_empty;
			}
			return Transmission.ValidateGearRatios();
		}

		public void CopyFrom(IPowertrain source)
		{
			// Parts are updated in place, so existing subscriptions stay attached. Model.CopyFrom
			// raises one ModelChanged, and each tire assignment raises TireChanged only if the
			// tire differs.
			Model.CopyFrom(source.Model);
			Engine.CopyFrom(source.Engine);
			Transmission.CopyFrom(source.Transmission);
			FrontTire = source.FrontTire;
			RearTire = source.RearTire;
		}

		public void WriteBinary(BinaryWriter writer)
		{
			// The write order matches the binary constructor's read order: model, engine,
			// transmission, front tire, rear tire.
			Model.WriteBinary(writer);
			Engine.WriteBinary(writer);
			Transmission.WriteBinary(writer);
			FrontTire.WriteBinary(writer);
			RearTire.WriteBinary(writer);
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Car");
			ModelEngineTransmissionComparer comparer = new ModelEngineTransmissionComparer();
			writer.WriteAttributeString("HashCode", comparer.GetHashCode(this).ToString());
			Model.WriteXml(writer);
			Engine.WriteXml(writer);
			Transmission.WriteXml(writer);
			FrontTire.WriteXml(writer);
			RearTire.WriteXml(writer);
			writer.WriteEndElement();
		}

		public void ReadXml(XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
		{
			Model.ReadXml(reader);
			Engine.ReadXml(reader);
			Transmission.ReadXml(reader);
			// Unlike the XML constructor, this assigns through the tire setters, so replacing a
			// tire can raise TireChanged and then PowertrainChanged.
			FrontTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Front);
			RearTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Rear);
		}

		public override string ToString()
		{
			// Comma-separated summary: make, name, model code, transmission code, engine code and
			// cylinder count, then every gear ratio, then four more transmission ratios.
			StringBuilder stringBuilder = new StringBuilder(Model.Make).Append(", ").Append(Model.Name).Append(", ")
				.Append(Model.Code)
				.Append(", ")
				.Append(Transmission.Code)
				.Append(", ")
				.Append(Engine.Code)
				.Append(", ")
				.Append(Engine.CylinderCount);
			double[] gearRatios = Transmission.GearRatios.ToArray();
			foreach (double arg in gearRatios)
			{
				stringBuilder.Append(", ").Append(arg);
			}
			stringBuilder.Append(", ").Append(Transmission.FinalDriveRatio1to4).Append(", ")
				.Append(Transmission.FinalDriveRatio5to6)
				.Append(", ")
				.Append(Transmission.TransferRatio)
				.Append(", ")
				.Append(Transmission.DifferentialRatio);
			return stringBuilder.ToString();
		}

		private void SetTire<T>(ref T field, T value)
		{
			// A null current tire always counts as a change. Otherwise Equals decides, so
			// assigning an equal tire raises nothing.
			if (field == null || !field.Equals(value))
			{
				field = value;
				tireChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void SubscribeToChanges()
		{
			Model.ModelChanged += OnComponentChanged;
			TireChanged += OnComponentChanged;
			Transmission.TransmissionChanged += OnComponentChanged;
			Engine.EngineChanged += OnComponentChanged;
		}

		/// <summary>
		/// Re-raises with this powertrain as the sender and passes the component's original
		/// EventArgs through.
		/// </summary>
		private void OnComponentChanged(object sender, EventArgs e)
		{
			powertrainChanged?.Invoke(this, e);
		}
	}
}
