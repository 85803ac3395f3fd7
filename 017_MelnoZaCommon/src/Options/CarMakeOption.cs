/*
 * Holds the selected vehicle make and shows it in a VehicleMakeComboBox. A string value is looked
 * up exactly in MakeCollection and created through Makes.Create when it is not found; any other
 * value is cast to Make. Both programmatic sets and combo-box selections raise Changed, which
 * CarModelOption subscribes to so it can track the current make.
 */
using System;
using System.Windows.Forms;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa.Common.Options
{
	public class CarMakeOption : Option
	{
		#region Constructors

		public CarMakeOption() : base("Make") { }

		public CarMakeOption(Make make) : this() { Value = make; }

		#endregion Constructors

		#region Properties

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
					m_value = MakeCollection.FindExact((string)value) ??
						Makes.Create((string) value);
				} else
				{
					// A null passes the cast and clears the make; a value of any other type throws
					// InvalidCastException.
					m_value = (Make) value;
				}
				// This fires on every set, even when the same make is assigned again. The setter
				// does not refresh the combo box; UpdateControl does that.
				OnChanged();
			}
		}

		#endregion Properties

		#region Methods

		public override Control CreateControl()
		{
			m_control = new VehicleMakeComboBox();
			m_control.Enabled = Enabled;
			// The handler is attached before the initial selection is pushed. Any
			// SelectedIndexChanged raised by that assignment therefore reaches
			// Control_SelectedIndexChanged, which ignores it when the control reports the same
			// instance.
			m_control.SelectedIndexChanged += Control_SelectedIndexChanged;
			m_control.SelectedMake = m_value;
			return m_control;
		}

		public override void UpdateControl()
		{
			// Requires CreateControl to have run, because m_control is null until then.
			m_control.SelectedMake = m_value;
		}

		public override string ToString()
		{
			if(Value == null)
				return "CarMakeOption {}";
			else
				return "CarMakeOption {" + ((Make)Value).Name + '}';
		}

		#endregion Methods

		#region Protected Methods

		/// <summary>
		/// Before CreateControl only the flag is kept; CreateControl applies it.
		/// </summary>
		protected override void OnEnabledChanged()
		{
			if(m_control != null)
				m_control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		#endregion Protected Methods

		#region Private Fields

		private VehicleMakeComboBox m_control;
		private Make m_value;

		#endregion Private Fields

		#region Private Methods

		protected void Control_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The casts to object force a reference comparison. A selection counts as a change
			// only when the control returns a different Make instance, whatever equality Make
			// itself defines.
			if((object)m_value != (object)m_control.SelectedMake)
			{
				TraceValueChangedByUI(m_value, m_control.SelectedMake);
				m_value = m_control.SelectedMake;
				OnChanged();
			}
		}

		#endregion Private Methods
	}
}
