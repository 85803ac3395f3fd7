/*
 * Base for the option types: it holds the name, the enabled flag and the Changed event, while each
 * subclass supplies its own value storage, default and Windows Forms control. Subclasses call
 * OnChanged to notify listeners and override OnEnabledChanged to copy the flag into their control.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Velbebex.Common;
using MelnoZa.Common.Properties;
using BrivaVik;

namespace MelnoZa.Common.Options
{
	public abstract class Option : IChangeable
	{
		protected const string ControlText = "control";
		private EventHandler changedEventHandler;
		private bool enabled = true;
		private object m_value;
		private string name;

		protected Option(string name)
		{
			Name = name;
		}

		public event EventHandler Changed
		{
			add { changedEventHandler += value; }
			remove { changedEventHandler -= value; }
		}

		public abstract object DefaultValue { get; set; }

		public virtual object Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
			}
		}

		public string Name
		{
			get { return name; }
			protected set { name = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// Assigning the same flag again returns early, so OnEnabledChanged runs only when
				// the flag actually changes.
				if(enabled == value)
					return;
				enabled = value;
				OnEnabledChanged();
			}
		}

		public abstract Control CreateControl();

		public Label CreateLabel()
		{
			return new Label
				{
					AutoSize = true,
					Dock = DockStyle.Fill,
					TextAlign = System.Drawing.ContentAlignment.MiddleRight,
					Text = Name
				};
		}

		public abstract void UpdateControl();

		/// <summary>
		/// When TRACE is not defined, the compiler removes each call along with the evaluation of
		/// its arguments.
		/// </summary>
		[Conditional("TRACE")]
		protected void TraceValueChangedByUI(object oldValue, object newValue)
		{
			Tracer.WriteLine(TraceLevel.Info, string.Format("Option \"{0}\" changed from \"{1}\" to \"{2}\"", Name, oldValue, newValue), true);
		}

		protected void OnChanged()
		{
			// Passes null as the event arguments, so handlers must not read them.
			if(changedEventHandler != null) changedEventHandler(this, null);
		}

		protected virtual void OnEnabledChanged() { }
	}
}
