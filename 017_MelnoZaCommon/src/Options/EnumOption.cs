/*
 * Presents an enum type as a drop-down list built on ListOption's combo box. The list holds either
 * the enum member names or, with the ResourceManager constructor, display strings from
 * EnumToResourceString. Values are converted between enum members, list positions and strings, and
 * getIndex finds a member's position by name or display string. The class keeps its own value and
 * list position, and overrides ListOption's index-based Value, UpdateControl and selection
 * handler. RemoveType shortens the displayed list without changing the enum.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Velbebex.Common;

namespace MelnoZa.Common.Options
{
	public class EnumOption<T> : ListOption where T : struct
	{
		private int  m_defaultIndex;
		private object m_value;
		private int m_listIndex;

		private readonly EnumToResourceString m_da;

		/// <summary>
		/// The where T : struct constraint still allows non-enum structs, so this check rejects
		/// them the first time the closed type is used. The exception surfaces wrapped in a
		/// TypeInitializationException.
		/// </summary>
		static EnumOption()
		{
			
			if (!typeof (T).IsEnum)
				 throw new ArgumentException("Non Enum types cannot be used with EnumOption");
		}

		#region Public Constructors

		/// <summary>
		/// Display strings from EnumToResourceString.AutoGenerate replace the raw names that the
		/// chained constructor put into List. No default or value is set here, so Value stays null
		/// and the default index stays 0 until they are assigned.
		/// </summary>
		public EnumOption(string name, ResourceManager rm )
			: this(name) {
				m_da = EnumToResourceString.AutoGenerate(typeof(T));
			List = m_da.GetNames();
		}
		public EnumOption(string name, T defaultValue)
			: this(name)
		{
			// The getter returns the default as a member of T, so Value goes through the T branch.
			// That branch also calls UpdateControl, which does nothing yet because no control
			// exists.
			DefaultValue = defaultValue;
			Value = DefaultValue;
		}

		private EnumOption(string name)
			: base(name)
		{
			List = Enum.GetNames(typeof (T));
		}

		#endregion Public Constructors

		#region Public Properties

		public override object DefaultValue
		{
			// DefaultValue is read back as the enum member whose name (or display name, with a
			// resource table) is the list entry at the stored index.
			get { return m_da != null ? (object) m_da.FindKey(List[m_defaultIndex]) : (T) Enum.Parse(typeof (T), List[m_defaultIndex]); }
			set
			{
				if(value is int)
				{
					// An int default is passed to IntOption, which keeps it as the inherited
					// integer default, and it is also stored here as the list index.
					base.DefaultValue = (int) value;
					m_defaultIndex = (int) value;
				}
				else if(value is T)
				{
					var val = (T) value;
					// getIndex returns -1 when neither the member's name nor its display string is
					// in List.
					m_defaultIndex = getIndex(val);
				} else if(value is string)
					try
					{
						// Enum.Parse matches member names case-sensitively and also accepts
						// numeric strings. It does not match display strings.
						m_defaultIndex = getIndex((T) Enum.Parse(typeof (T), value as string));
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse enum from string.", "value");
					}
				else
					try
					{
						m_defaultIndex = getIndex((T) value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to int.", "value");
					}
			}
		}

		public override object Value
		{
			get { return m_value; }
			set
			{
				if(value is int)
				{
					var index = (int) value;
					// An int is a list position: m_value becomes the enum member of that entry. An
					// out-of-range position throws IndexOutOfRangeException.
					m_value = m_da != null ? (object) m_da.FindKey(List[index]) : Enum.Parse(typeof (T), List[index]);
					m_listIndex = index;
				} else if(value is T)
				{
					var val = (T)value;
					// Only the T branch checks Enum.IsDefined, so a cast number with no matching
					// member is rejected here. The int branch, by contrast, treats an int as a
					// list position.
					if(!Enum.IsDefined(typeof(T), value))
						throw new ArgumentOutOfRangeException("value", string.Format("\"{0}\" does not exist in enumeration \"{1}\"", value, typeof(T).Name));
					m_value = val;
					m_listIndex = getIndex(val);
					// Only this branch refreshes the combo box. The int, string and fallback
					// branches leave the displayed selection unchanged.
					UpdateControl();
				} else if(value is string)
				{
					try
					{
						var val = (T) Enum.Parse(typeof (T), value as string);
						m_value = val;
						m_listIndex = getIndex(val);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not parse enum from string.", "Value");
					}
				}else
					try
					{
						m_value = (T) value;
						m_listIndex = getIndex((T) value);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(TraceLevel.Error,"Error:",ex, true);
						throw new ArgumentException("Could not convert type \"" + value.GetType().Name + "\" to int.", "Value");
					}
			}
		}

		#endregion Public Properties

		#region Public Methods

		public void RemoveType(string  name)
		{
			// The names come from m_da, so this needs the ResourceManager constructor. Every entry
			// equal to name is dropped. List is replaced, but m_value, m_listIndex and the items
			// of an existing combo box are left as they were.
			var names = m_da.GetNames();
			var l = new System.Collections.Generic.List<string>();
			foreach (var s in names)
			{
				if(s != name)
					l.Add(s);
			}
			List = l.ToArray();
			return;
		}

		/// <summary>
		/// Selects this option's own list position; ListOption's version reads its own index,
		/// which an enum option never sets, and so reset the value to the first entry.
		/// </summary>
		public override void UpdateControl()
		{
			ComboBox control = Control as ComboBox;
			// The bounds check skips the -1 that getIndex returns for a member missing from the
			// list, so the current selection stays.
			if(control != null && m_listIndex >= 0 && m_listIndex < control.Items.Count)
				control.SelectedIndex = m_listIndex;
		}
		#endregion Public Methods

		#region Protected Methods

		protected override void OnEnabledChanged()
		{
			if(Control != null)
				Control.Enabled = Enabled;
			base.OnEnabledChanged();
		}

		protected override void Control_SelectedIndexChanged(object sender, EventArgs e)
		{

			ComboBox control = Control as ComboBox;
			// Setting SelectedIndex in UpdateControl raises this event with the index unchanged.
			// The inequality test skips that case, so programmatic selection is not traced.
			if (control != null && m_listIndex != control.SelectedIndex)
			{
				TraceValueChangedByUI(List[m_listIndex], List[control.SelectedIndex]);
				m_listIndex = control.SelectedIndex;
				// Maps the chosen display string back to its enum member through the resource
				// table, or by name when there is none.
				m_value = m_da != null ? (object) m_da.FindKey(List[m_listIndex]) : Enum.Parse(typeof (T), List[m_listIndex]);
			}
		}

		#endregion Protected Methods

		#region Private Methods

		private int getIndex(T val)
		{
			for(var i = 0; i < List.Length; ++i)
			{
				// Matches either the raw member name or, when there is a resource table, the
				// member's display string, so one loop serves both kinds of list. For example, a
				// member shown as "Dark red" and listed at position 2 returns 2.
				if(List[i] == val.ToString())
					return i;
				if (m_da != null && m_da.GetResource((Enum)(object)val) == List[i])
                    return i;
			}
			return -1;
		}

		#endregion Private Methods
	}
}
