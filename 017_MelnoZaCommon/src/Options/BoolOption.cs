/*
 * Holds a boolean setting and mirrors it in a CheckBox once CreateControl has run. DefaultValue
 * and Value accept a bool, a string read by bool.Parse, or a value unboxed to bool; each failure
 * is traced and rethrown as ArgumentException. Setting Value pushes the new state into an existing
 * check box, and ticking the box writes it back through the CheckedChanged handler.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Velbebex.Common;

namespace MelnoZa.Common.Options
{
	public class BoolOption : Option
	{
		#region Public Constructors

		public BoolOption(string name, bool defaultValue)
			: base(name)
		{
			// The current value starts equal to the default.
			m_value = m_defaultValue = defaultValue;
		}

		public BoolOption(string name, bool defaultValue, bool enabled)
			: this(name, defaultValue)
		{
			Enabled = enabled;
		}

		#endregion Public Constructors

		#region Public Properties

		public override object DefaultValue
		{
			get { return m_defaultValue; }
			set
			{
				if(value is bool)
					m_defaultValue = (bool)value;
				else if(value is string)
				{
					try
					{
						// bool.Parse accepts "true" or "false" in any letter case, with
						// surrounding whitespace allowed. Any other text throws FormatException,
						// and null throws ArgumentNullException; the catch turns both into
						// ArgumentException.
						m_defaultValue = bool.Parse((string)value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse bool from string.", "value");
					}
				}else
				{
					try
					{
						m_defaultValue = (bool) value;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to bool.", "value");
					}
				}
			}
		}

		public override object Value
		{
			get { return m_value; }
			set
			{
				bool changed;
				if(value is bool)
				{
					m_value = (bool)value;
					changed = true;
				}
				else if(value is string)
				{
					try
					{
						m_value = bool.Parse((string)value);
						changed = true;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse bool from string.", "value");
					}
				}else
				{
					try
					{
						m_value = (bool) value;
						changed = true;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to bool.", "value");
					}
				}

				// Every path that reaches this point has set changed to true, so the test only
				// checks for a control; UpdateControl throws when CreateControl has not run yet.
				if(changed && m_control != null)
					UpdateControl();
			}
		}

		#endregion Public Properties

		#region Public Methods

		public override Control CreateControl()
		{
			m_control = new CheckBox();
			m_control.Enabled = Enabled;
			UpdateControl();
			// The handler is attached after the initial state is loaded, so filling the box does
			// not feed back into m_value.
			m_control.CheckedChanged += new EventHandler(m_checkBox_CheckedChanged);
			return m_control;
		}

		public override void UpdateControl()
		{
			// This is a precondition: CreateControl must have run first. Callers in this class
			// check m_control before calling.
			if(m_control == null)
				throw new ArgumentNullException(ControlText);

			m_control.Checked = m_value;
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Keeps an existing check box's enabled state in step with the flag. When there is no box
		/// yet, CreateControl copies the flag instead.
		/// </summary>
		protected override void OnEnabledChanged()
		{
			if(m_control != null)
				m_control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		#endregion Protected Methods

		#region Private Fields

		private bool m_value;
		private bool m_defaultValue;
		private CheckBox m_control;

		#endregion Private Fields

		#region Private Methods

		private void m_checkBox_CheckedChanged(object sender, EventArgs e)
		{
			// Setting Value updates Checked, which raises this handler with Checked already equal
			// to m_value. The comparison skips that case, so only real clicks are traced.
			if(m_value != m_control.Checked)
			{
				TraceValueChangedByUI(m_value.ToString(), m_control.Checked.ToString());
				m_value = m_control.Checked;
			}
		}

		#endregion Private Methods
	}
}
