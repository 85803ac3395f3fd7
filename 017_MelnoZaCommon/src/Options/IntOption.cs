/*
 * Holds an int setting bounded by a range and edited through a TextBox. Value accepts ints,
 * integer strings and anything Convert.ToInt32 can convert. It rejects a value outside the limits
 * with ArgumentOutOfRangeException and raises Changed only when the number actually differs. Edits
 * in the box are committed on focus loss, where out-of-range input is reported and clamped instead
 * of rejected. ListOption derives from this class and reuses its protected Control property for a
 * combo box.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Velbebex.Common;
using BrivaVik.Ranges;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Options
{
	public class IntOption : Option
	{
		#region Public Constructors

		public IntOption(string name)
			: this(name, 0) {}

		/// <summary>
		/// Without explicit limits, the range spans the whole int type.
		/// </summary>
		public IntOption(string name, int defaultValue)
			: this(name, defaultValue, int.MinValue, int.MaxValue) {}

		public IntOption(string name, int defaultValue, int min, int max)
			: this(name, defaultValue, new RangeI(min, max)) { }

		public IntOption(string name, int defaultValue, RangeI limits) : base(name)
		{
			m_value = m_defaultValue = defaultValue;
			m_limits = limits;
		}

		#endregion Public Constructors

		#region Public Properties

		public override object DefaultValue
		{
			get { return m_defaultValue; }
			set
			{
				if(value is int)
					m_defaultValue = (int) value;
				else if(value is string)
				{
					try
					{
						// int.Parse rejects decimal and oversized text: "2.5" throws
						// FormatException and "3000000000" throws OverflowException. Both become
						// ArgumentException.
						m_defaultValue = int.Parse((string)value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse integer from string.", "value");
					}
				} else
				{
					try
					{
						m_defaultValue = (int) value;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to int.", "value");
					}
				}
			}
		}

		public override object Value
		{
			get { return m_value; }
			set
			{
				int val;
				if(value is int)
				{
					val = (int)value;
				}
				else if(value is string)
				{
					try
					{
						val = int.Parse((string)value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse integer from string.", "Value");
					}
				} else
				{
					try
					{
						// Convert.ToInt32 rounds fractions to the nearest even number, so 2.5
						// becomes 2 and 3.5 becomes 4. It returns 0 for null, and out-of-range
						// numbers overflow into the catch.
						val = Convert.ToInt32(value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to int.", "Value");
					}
				}

				// The check comes before storing, so a rejected value leaves the old one in place.
				// For example, with limits 1 to 10, setting "12" parses to 12 and throws.
				if(m_limits.Excludes(val))
					throw new ArgumentOutOfRangeException("value", "value is not within Limits.");

				// An equal value returns without refreshing the control or raising Changed.
				if(m_value != val)
				{
					m_value = val;
					// Guarded because UpdateControl throws when no control has been created.
					if(Control != null)
						UpdateControl();
					OnChanged();
				}
			}
		}

		#endregion Public Properties

		#region Protected Properties

		/// <summary>
		/// Typed as Control rather than TextBox, so ListOption can store its ComboBox here.
		/// </summary>
		protected Control Control { get; set; }

		#endregion Protected Properties

		#region Public Methods

		public override Control CreateControl()
		{
			Control = new TextBox();
			Control.Enabled = Enabled;
			UpdateControl();
			// Hooked after the initial text is written; edits are committed when focus leaves the
			// box.
			Control.LostFocus += control_LostFocus;
			return Control;
		}

		public override void UpdateControl()
		{
			if(Control == null)
				throw new ArgumentNullException(ControlText);

			Control.Text = m_value.ToString();
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(Control != null)
				Control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		#endregion Protected Methods

		#region Private Fields

		private int m_value;
		private int m_defaultValue;
		private RangeI m_limits;

		#endregion Private Fields

		#region Private Methods

		private void control_LostFocus(object sender, EventArgs e)
		{
			int val;
			if(int.TryParse(Control.Text, out val))
			{
				if(m_value != val)
				{
					if(m_limits.Excludes(val))
					{
						MessageBox.Show(string.Format("{0} ({1}) {2} {3}.",
														Resources.MessagePart_TheValue,
														val,
														Resources.MessagePart_ValueNotWithingRange,
														m_limits),
										Name);
						// Clamping example: with limits 0 to 100, entering 250 shows the message
						// and then stores 100.
						if(val > m_limits.High)
							val = m_limits.High;
						else if(val < m_limits.Low)
							val = m_limits.Low;
					}
					TraceValueChangedByUI(m_value, val);
					// Unlike the Value setter, the UI path does not raise Changed.
					m_value = val;
				}
			} else
			{
				// Non-integer text keeps the old value, and the UpdateControl call below puts that
				// value back into the box.
				MessageBox.Show(Resources.MessagePart_CouldNotParse + " \"" + Control.Text + "\"." +
								'\n' + Resources.MessagePart_SettingToPrevious, Name);
			}
			UpdateControl();
		}

		#endregion Private Methods
	}
}
