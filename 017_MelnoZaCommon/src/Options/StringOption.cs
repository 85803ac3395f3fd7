/*
 * Holds free text edited in a TextBox that writes back on every keystroke. Value accepts null, a
 * string, or any other object through ToString. Each assignment refreshes an existing box and
 * raises Changed.
 */
using System;
using System.Windows.Forms;

namespace MelnoZa.Common.Options
{
	public class StringOption : Option
	{
		#region Public Constructors

		public StringOption(string name)
			: base(name)
		{
			m_defaultValue = string.Empty;
			m_value = m_defaultValue;
		}

		public StringOption(string name, string defaultValue)
			: base(name)
		{
			m_defaultValue = defaultValue;
			m_value = defaultValue;
		}

		#endregion Public Constructors

		#region Public Properties

		public override object DefaultValue
		{
			get { return m_defaultValue; }
			set
			{
				if(value is string)
					m_defaultValue = (string)value;
				else
					m_defaultValue = value.ToString();
			}
		}

		public override object Value
		{
			get { return m_value; }
			set
			{
				if(value == null)
					m_value = null;
				else if(value as string != null)
					m_value = (string)value;
				else
					m_value = value.ToString();
				
				if(m_control != null)
					UpdateControl();

				// Changed fires on every assignment, even with the same text. Typing in the box
				// updates the value through the TextChanged handler.
				OnChanged();
			}
		}

		#endregion Public Properties

		#region Public Methods

		public override Control CreateControl()
		{
			m_control = new TextBox();
			m_control.Enabled = Enabled;
			UpdateControl();
			// Hooked after the initial text is shown, so filling the box does not echo back into
			// Value.
			m_control.TextChanged += delegate { Value = m_control.Text; };
			return m_control;
		}

		public override void UpdateControl()
		{
			if(m_control == null)
				throw new ArgumentNullException(ControlText);

			// A null value falls back to the default text and then to an empty string, so the box
			// is always given a string.
			if(m_value != null)
				m_control.Text = (string)m_value;
			else
				if(m_defaultValue != null)
					m_control.Text = m_defaultValue;
				else
					m_control.Text = string.Empty;
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(m_control != null)
				m_control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		#endregion Protected Methods

		#region Private Fields

		private string m_value;
		private TextBox m_control;
		private string m_defaultValue;

		#endregion Private Fields
	}
}
