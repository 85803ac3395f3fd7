/*
 * A DoubleOption whose number carries a unit. It keeps the quantity as m_sIValue plus a UnitBase
 * instead of the inherited double field. Value returns a Unit created from the two and accepts a
 * Unit, a UnitBase, a bare double, or a string parsed into a Unit. The box shows the number
 * formatted through the UnitBase, and the focus-loss handling is redone in unit terms against the
 * inherited Limits.
 */
using System;
using System.Windows.Forms;
using Velbebex.Common;
using BrivaVik.Units;
using MelnoZa.Common.Properties;
using TextBox = System.Windows.Forms.TextBox;

namespace MelnoZa.Common.Options
{
	public class UnitOption : DoubleOption
	{
		#region Public Constructors

		public UnitOption(string name, Unit unit)
			: base(name)
		{
			m_unit = unit.Base;
			// m_unit is set first because the Value setter starts by building a Unit from it. The
			// chained assignment hands Value the same boxed double, so the double branch stores
			// only the number.
			Value = DefaultValue = unit.Value;
		}

		/// <summary>
		/// The number stays 0, and the chained DoubleOption constructor supplies an inherited
		/// default of 0.0.
		/// </summary>
		public UnitOption(string name, UnitBase unit)
			: base(name) { m_unit = unit; }

		/// <summary>
		/// The limits come from the DoubleOption constructor, with the Unit's number as the
		/// inherited default.
		/// </summary>
		public UnitOption(string name, Unit unit, double min, double max)
			: base(name, unit.Value, min, max)
		{
			m_unit = unit.Base;
			Value = DefaultValue = unit.Value;
		}

		#endregion Public Constructors

		#region Public Properties

		public override object Value
		{
			get { return m_unit.Create(m_sIValue); }
			set
			{
				// The old quantity is captured before any branch runs, so it can be compared with
				// the new one below.
				Unit oldUnit = m_unit.Create(m_sIValue);

				Unit unit = value as Unit;
				if(unit != null)
				{
					m_unit = unit.Base;
					m_sIValue = unit.Value;
				} else
				{

					UnitBase ub = value as UnitBase;
					if(ub != null)
					{
						m_unit = ub;
						m_sIValue = 0;
					} else if(value is double)
					{
						var v = (double) value;
						// A bare double is taken as a number in the current unit, which is left
						// unchanged.
						m_sIValue = v;
					} else if(value is string)
					{
						Unit u;
						u = BrivaVik.Units.StaticUnits.Unit.Parse((string) value);
						m_unit = u.Base;
						m_sIValue = u.Value;
					} else
					{
						throw new NotSupportedException("A value of type \"" + value.GetType().Name + "\" is not valid for " + GetType().Name);
					}
				}

				// Changed fires when the Unit comparison reports a difference or when the unit
				// object itself was replaced.
				if((Unit)Value != oldUnit || m_unit != oldUnit.Base)
					OnChanged();

				// This UnitOption version of UpdateControl skips a null Control, so Value can be
				// set from the constructors before CreateControl runs.
				UpdateControl();
			}
		}

		#endregion Public Properties

		#region Public Methods

		public override void UpdateControl()
		{
			if(Control != null)
				Control.Text = ((UnitBase)m_unit).ToString(m_sIValue);
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(Control != null)
				Control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		protected override void Control_LostFocus(object sender, EventArgs e)
		{
			Unit val;
			
			// Parsing goes through the stored unit. The range is checked against the parsed
			// number, val.Value, and the message shows both limits formatted in that unit.
			if(m_unit.TryParse(Control.Text, out val))
			{
				if(m_sIValue != val.Value)
				{
					if(Limits.Excludes(val.Value))
					{
						MessageBox.Show(string.Format("{0} ({1}) {2} [{3},{4}].",
							Resources.MessagePart_TheValue,
							val,
							Resources.MessagePart_ValueNotWithingRange,
							m_unit.ToString(Limits.Low),
							m_unit.ToString(Limits.High)),
							Name);
						// Clamps the parsed Unit's number in place; for example, with limits 0 to
						// 5, a parsed value of 8 is stored as 5.
						if(val.Value > Limits.High)
							val.Value = Limits.High;
						else if( val.Value < Limits.Low)
							val.Value = Limits.Low;
					}
					TraceValueChangedByUI(m_unit.ToString(m_sIValue), val?.ToString() + " -> " + m_unit.ToString(val.Value));
					// Only the number is stored: the unit stays as it was, and Changed is not
					// raised.
					m_sIValue = val.Value;
				}
			} else
			{
				MessageBox.Show(Resources.MessagePart_CouldNotParse + " \"" + Control.Text + "\"." +
								'\n' + Resources.MessagePart_SettingToPrevious, Name);
			}
			UpdateControl();
		}

		#endregion Protected Methods

		#region Private Fields

		private double m_sIValue;
		private UnitBase m_unit;

		#endregion Private Fields
	}
}
