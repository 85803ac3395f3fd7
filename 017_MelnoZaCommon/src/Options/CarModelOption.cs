/*
 * Holds a vehicle model that depends on a linked CarMakeOption. It subscribes to the make option's
 * Changed event and caches that option's current make in m_make, and string values are resolved
 * against that make: an exact match in its Models, or else a new model added to it. Assigning a
 * Model instead moves m_make to that model's own make. The selection is shown in a
 * VehicleModelComboBox.
 */
using System;
using System.Windows.Forms;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa.Common.Options
{
	public class CarModelOption : Option
	{
		#region Constructors

		public CarModelOption(CarMakeOption carMakeOption)
			: base("Model")
		{
			// This must come before the CarMakeOption assignment, because that setter subscribes
			// this delegate to the make option's Changed event.
			updateMakeDelegate = m_carMakeOption_Changed;
			CarMakeOption = carMakeOption;
		}

		#endregion Constructors

		#region Properties

		public CarMakeOption CarMakeOption
		{
			set
			{
				// Only a different option instance triggers the unhook, rehook and refresh of
				// m_make. Assigning null unhooks the old option but leaves m_make holding its last
				// make.
				if((object)m_carMakeOption != (object)value)
				{
					//unhook old handler
					if(m_carMakeOption != null)
						m_carMakeOption.Changed -= updateMakeDelegate;

					//store new value
					m_carMakeOption = value;

					//hook new handler
					if(m_carMakeOption != null)
					{
						m_carMakeOption.Changed += updateMakeDelegate;
						// Picks up the make already selected in the new option. The as cast leaves
						// m_make null when that option has no make yet.
						m_make = m_carMakeOption.Value as Make;
					}
				}
			}
		}

		public override object DefaultValue
		{
			get { return null; }
			set
			{
				throw new NotSupportedException();
			}
		}

		public override object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				//support string
				if(value is string)
				{
					// A string can only be resolved once a make is known, either from the linked
					// option or from an earlier Model assignment.
					if(m_make == null)
						throw new ArgumentException("Make=null");
					// Unknown names are added to the make's model list instead of being rejected.
					m_value = m_make.Models.FindExact((string) value) ??
						m_make.Models.Add((string)value);
				} else
				{
					m_value = (Model) value;
					// A null model clears the value but keeps the cached make.
					if(m_value != null)
						m_make = ((Model) m_value).Make;
				}
				OnChanged();
			}
		}

		#endregion Properties

		#region Methods

		public override Control CreateControl()
		{
			m_control = new VehicleModelComboBox();
			m_control.Enabled = Enabled;
			m_control.SelectedIndexChanged += m_control_SelectedIndexChanged;
			m_control.SelectedModel = m_value;
			return m_control;
		}

		public override void UpdateControl()
		{
			// Requires CreateControl to have run, because m_control is null until then.
			m_control.SelectedModel = m_value;
		}

		public override string ToString()
		{
			if(Value == null)
				return "CarModelOption {}";
			else
				return "CarModelOption {" + ((Model)Value).Name + '}';
		}

		#endregion Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(m_control != null)
				m_control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		#endregion Protected Methods

		#region Private Fields

		private readonly EventHandler updateMakeDelegate;

		private CarMakeOption m_carMakeOption;
		private VehicleModelComboBox m_control;
		private Make m_make;
		private Model m_value;

		#endregion Private Fields

		#region Private Methods

		private void m_carMakeOption_Changed(object sender, EventArgs e)
		{
			// Only the cached make is refreshed. The current model is kept, even if it belongs to
			// a different make.
			m_make = m_carMakeOption.Value as Make;
		}

		private void m_control_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A selection in the box is copied straight into the value, without tracing and
			// without raising Changed.
			m_value = m_control.SelectedModel;
		}

		#endregion Private Methods
	}
}
