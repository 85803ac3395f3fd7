/*
 * A choice from a fixed array of strings, stored as the selected position and shown in a ComboBox
 * that allows no free text. It derives from IntOption for the Control property and default
 * handling, but replaces Value with its own index, which accepts only a boxed int within the
 * bounds of List. SetStringValue and GetStringValue translate between a position and its text, and
 * EnumOption builds on this class.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Velbebex.Common;

namespace MelnoZa.Common.Options
{
	public class ListOption : IntOption
	{
		#region Private Fields

		private int m_listIndex;

		#endregion Private Fields

		#region Public Constructors

		public ListOption(string name, string[] list)
			: this(name, list, 0) { }

		public ListOption(string name, string[] list, int defaultValue)
			: this(name)
		{
			List = list;
			// Assignment runs right to left: the index first passes Value's bounds check, and the
			// same int then becomes the inherited IntOption default. An empty list, or an index
			// past the end, throws here.
			DefaultValue = Value = defaultValue;
		}

		/// <summary>
		/// List stays null, so a subclass must fill it before Value is used.
		/// </summary>
		protected ListOption(string name)
			: base(name) { }

		#endregion Public Constructors

		#region Public Properties

		public override object Value
		{
			get { return m_listIndex; }
			set
			{
				int intValue;
				try
				{
					// Unboxing accepts only a boxed int. A string such as "2", or a long, ends in
					// NotSupportedException.
					intValue = (int) value;
				}
				catch(Exception ex)
				{
					Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
					throw new NotSupportedException("A value of type \"" + value.GetType().Name + "\" is not valid for " + GetType().Name);
				}
				// Example: with three entries, indexes 0 to 2 are kept, and 3 or -1 throw. The
				// combo box is not refreshed and Changed is not raised.
				if(intValue > -1 && intValue < List.Length)
					m_listIndex = intValue;
				else
					throw new ArgumentOutOfRangeException("Value");
			}
		}

		public string[] List { get; protected set; }

		#endregion Public Properties

		#region Public Methods

		public override Control CreateControl()
		{
			// DropDownList lets the user pick only listed entries, never free text.
			ComboBox control = new ComboBox
				{
					DropDownStyle = ComboBoxStyle.DropDownList
				};
			control.Items.AddRange(List);
			control.Enabled = Enabled;
			// The initial selection is not pushed here; UpdateControl does that.
			control.SelectedIndexChanged += Control_SelectedIndexChanged;
			Control = control;
			return control;
		}

		public override void UpdateControl()
		{
			ComboBox control = Control as ComboBox;
			if(control != null)
			{
				// When the index is beyond the items shown, this falls back to the default index,
				// then to the first item.
				if(m_listIndex < control.Items.Count)
				{
					control.SelectedIndex = m_listIndex;
					return;
				}

				if((int) DefaultValue < control.Items.Count)
				{
					control.SelectedIndex = (int) DefaultValue;
					return;
				}

				if(control.Items.Count > 0)
				{
					control.SelectedIndex = 0;
				}
			}
		}

		public void SetStringValue(string str)
		{
			for(int i = 0; i < List.Length; ++i)
			{
				if(str == List[i])
				{
					// An exact, case-sensitive match where the first equal entry wins if the list
					// has duplicates. Changed is not raised.
					m_listIndex = i;
					UpdateControl();
					return;
				}
			}

			throw new ArgumentException("Could not find \"" + str + "\" in the list.", "str");
		}

		public string GetStringValue()
		{
			return List[m_listIndex];
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(Control != null)
				Control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		protected virtual void Control_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox control = Control as ComboBox;
			if(control != null)
			{
				// The comparison skips the event raised by UpdateControl's own SelectedIndex
				// assignment.
				if(m_listIndex != control.SelectedIndex)
				{
					TraceValueChangedByUI(List[m_listIndex], List[control.SelectedIndex]);
					m_listIndex = control.SelectedIndex;
					OnChanged();
				}
			}
		}

		#endregion Protected Methods
	}
}
