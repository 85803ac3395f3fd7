using System;
using System.Diagnostics;
using System.Windows.Forms;
using Velbebex.Common;
using BrivaVik.Ranges;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Options
{
	public class DoubleOption : Option
	{
		#region Public Constructors

		public DoubleOption(string name)
			: this(name, 0.0) { }

		/// <summary>
		/// Without explicit limits, the range runs from negative to positive infinity.
		/// </summary>
		public DoubleOption(string name, double defaultValue)
			: this(name, defaultValue, double.NegativeInfinity, double.PositiveInfinity) { }

		public DoubleOption(string name, double defaultValue, double min, double max)
			: this(name, defaultValue, new RangeD(min, max))
		{ }

		public DoubleOption(string name, double defaultValue, RangeD limits)
			: base(name)
		{
			// The default is not checked against the limits here.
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
				if(value is double)
					m_defaultValue = (double) value;
				else if(value is string)
				{
					try
					{
						// double.Parse reads text using the current culture, so "1,5" and "1.5"
						// mean different numbers under different locales. A failure becomes
						// ArgumentException.
						m_defaultValue = double.Parse((string)value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse double from string.", "value");
					}
				} else
				{
					try
					{
						m_defaultValue = (double) value;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to double.", "value");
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
				if(value is double)
				{
					m_value = (double) value;
					changed = true;
				}
				else if(value is string)
				{
					try
					{
						m_value = double.Parse((string)value);
						changed = true;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse double from string.", "Value");
					}
				} else
				{
					try
					{
						m_value = Convert.ToDouble(value);
						changed = true;
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to double.", "Value");
					}
				}

				// No range check is made here and Changed is not raised. Only an existing text box
				// is refreshed.
				if(changed && Control != null)
					UpdateControl();
			}
		}

		#endregion Public Properties

		#region Protected Properties

		protected RangeD Limits { get { return m_limits; } }
		protected TextBox Control { get; set; }

		#endregion Protected Properties

		#region Public Methods

		public override Control CreateControl()
		{
			Control = new TextBox();
			Control.Enabled = Enabled;
			UpdateControl();
			// Edits are committed when the box loses focus, not on each keystroke, so half-typed
			// text is never parsed.
			Control.LostFocus += Control_LostFocus;
			return Control;
		}

		public override void UpdateControl()
		{
			if(Control == null)
				throw new ArgumentNullException(ControlText);

			// Uses the current-culture default format, which matches the double.TryParse call in
			// the focus handler.
			Control.Text = ((double) m_value).ToString();
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(Control != null)
				Control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		protected virtual void Control_LostFocus(object sender, EventArgs e)
		{
			double val;
			if(double.TryParse(Control.Text, out val))
			{
				// An unchanged number skips the range check and tracing. The box is still
				// rewritten afterwards, so with a '.' decimal separator "2.50" comes back as
				// "2.5".
				if((double) m_value != val)
				{
					if(Limits.Excludes(val))
					{
						MessageBox.Show(string.Format("{0} ({1}) {2} {3}.",
														Resources.MessagePart_TheValue,
														val,
														Resources.MessagePart_ValueNotWithingRange,
														m_limits),
										Name);
						// Clamping example: with limits 0 to 10, typing 12 shows the message and
						// stores 10, and typing -3 stores 0. The UI path does not raise Changed.
						if(val > Limits.High)
							val = Limits.High;
						else if(val < Limits.Low)
							val = Limits.Low;
					}
					TraceValueChangedByUI((double)m_value, val);
					m_value = val;
				}
			} else
			{
				// Text that cannot be parsed leaves m_value untouched.
				MessageBox.Show(Resources.MessagePart_CouldNotParse + " \"" + Control.Text + "\"." +
								'\n' + Resources.MessagePart_SettingToPrevious, Name);
			}
			// This runs on every focus loss, so the box always ends up showing the stored value,
			// possibly clamped, or the previous value after a parse failure.
			UpdateControl();
		}

		#endregion Protected Methods

		#region Private Fields

		private double m_value;
		private double m_defaultValue;
		private readonly RangeD m_limits;

		#endregion Private Fields
	}
}
