/*
 * A sorted combo box of vehicle makes, filled from the shared library collection, that drives a
 * linked model combo box. As the user types, OnTextUpdate completes the text to the first make
 * that starts with it and selects the completed tail. Return or losing focus runs
 * SearchAndFixModel, which picks an exact match, offers to add an unknown make to the library, or
 * clears the entry. A change of selected index raises SelectedMakeChanged and passes the chosen
 * make to the model combo.
 */
using static Velbebex.Common.VehicleLibrary;
using System.Windows.Forms;
using System;

namespace MelnoZa.Common
{
	public class VehicleMakeComboBox : ComboBox
	{
		#region Members
		// The current model combo associated with the current make combo
		VehicleModelComboBox _modelComboBox = null;

		/// <summary>
		/// Set for the duration of SearchAndFixModel; while it is set, OnLostFocus skips its own
		/// lookup, so a focus change inside that method does not start a second one.
		/// </summary>
		bool _skipEventOnLostFocus = false;

		private EventHandler _selectedMakeChangedHandlers = null;

		/// <summary>
		/// Set to false after Backspace or Delete so that OnTextUpdate does not auto-complete;
		/// otherwise the text the user just removed would be put back.
		/// </summary>
		private bool _isAddingChar = true;
		#endregion
		
		public VehicleMakeComboBox()
		{
			// Sorted is set before items are added, so they land in sorted order. The first make
			// is then selected and its whole text highlighted.
			Sorted = true;
			
			Items.AddRange(MakeCollection.ToArray());
			
			if (Items.Count > 0)
				SelectedIndex = 0;
				
			SelectionStart = 0;
			SelectionLength = Text.Length;
		}
		
		#region Properties
		public event EventHandler SelectedMakeChanged
		{
			add
			{
				_selectedMakeChangedHandlers = (EventHandler)System.Delegate.Combine(_selectedMakeChangedHandlers, value);
			}
			
			remove
			{
				_selectedMakeChangedHandlers = (EventHandler)System.Delegate.Remove(_selectedMakeChangedHandlers, value);
			}
		}

		/// <summary>
		/// Assigning a model combo gives it the current make at once, so both combos start in step.
		/// </summary>
		public VehicleModelComboBox ModelComboBox
		{
			set
			{
				_modelComboBox = value;
				if (_modelComboBox != null)
					_modelComboBox.Make = SelectedMake;
			}
		}

		public Make SelectedMake
		{
			set
			{
				SelectedItem = value;
			}
			
			get
			{
				return SelectedItem as Make;
			}
		}
		#endregion
		
		#region Functions
		/// <summary>
		/// Public function used to refresh the Make Collection items to make sure they are up to date
		/// </summary>
		public void RefreshMakes()
		{
			Items.Clear();
			Items.AddRange(MakeCollection.ToArray());
			
			if (Items.Count > 0)
				SelectedIndex = 0;
		}
		
		/// <summary>
		/// Public function used to refresh the Make Collection items to make sure they are up to date
		/// </summary>
		/// <param name="make">The make to highlight</param>
		public void RefreshMakes(Make make)
		{
			Items.Clear();
			Items.AddRange(MakeCollection.ToArray());
			
			if (Items.Count > 0)
				SelectedItem = make;
		}

		#region Overrides
		/// <summary>
		/// Typed text that matches no selected item goes through SearchAndFixModel. When an item is
		/// selected, the text is reset to that item's name, which drops any partial edit.
		/// </summary>
		protected override void OnLostFocus(EventArgs args)
		{
			string text = Text.Trim();
			if (!_skipEventOnLostFocus)
			{
				// Check if we actually have a make or possibly new one
				if (SelectedItem == null)
				{
					if(!string.IsNullOrEmpty(text))
					{
						SearchAndFixModel(text);
					}
				}
				else
					Text = SelectedItem.ToString();
			}

			base.OnLostFocus(args);
		}

		protected override void OnSelectedIndexChanged(EventArgs args)
		{
			base.OnSelectedIndexChanged(args);
			
			// Handlers run before the model combo gets the new make, so at that moment the model
			// list still holds the old make's models.
			OnSelectedMakeChanged(this, null);
			
			if (_modelComboBox != null)
				_modelComboBox.Make = SelectedItem as Make;
		}


		protected override void OnKeyDown(KeyEventArgs args)
		{
			_isAddingChar = true;

			if (args.KeyCode == Keys.Return)
			{
				SearchAndFixModel(Text);
				args.Handled = true;
                // Focus moves on to the model combo only when ModelComboBox has been
                // assigned.
                if (_modelComboBox != null)
                    _modelComboBox.Focus();
			}
			else if (args.KeyCode == Keys.Back || args.KeyCode == Keys.Delete)
			{
				_isAddingChar = false;
			}

			base.OnKeyDown(args);
		}

		protected override void OnTextUpdate(EventArgs args)
		{
			var text = Text.TrimStart();
			if(_isAddingChar)
			{
				if (text != string.Empty)
				{
					// Example: typing "Ma" with a make "Maxel" in the collection sets the text to
					// "Maxel" and selects 3 characters from index 2, so the next keystroke
					// overwrites the completed part.
					var items = MakeCollection.StartsWith(text);
					if (items.Length > 0)
					{
						Text = items[0].Name;
						Select(text.Length, items[0].Name.Length - text.Length);
					}
					else
					{
						// No make starts with the text, so the linked model list and its text are
						// emptied.
						if(_modelComboBox != null)
						{
							_modelComboBox.Items.Clear();
							_modelComboBox.Text = string.Empty;
						}
					}
				}
			}
			else
			{
				// After a deletion, the model list is cleared only when the remaining text exactly
				// names an existing make.
				var equalMake = Makes[text];
				if(_modelComboBox != null && equalMake != null)
				{
					_modelComboBox.Items.Clear();
					_modelComboBox.Text = string.Empty;
				}
			}

			base.OnTextUpdate(args);
		}
		#endregion
		
		/// <summary>
		/// Resolves typed text to a make. Empty text clears both combos, and an exact library match
		/// is selected. For an unknown name the user is asked whether to add it: yes adds the make
		/// and rebuilds the list with it selected, no clears the entry. SelectedMakeChanged is
		/// raised at the end in every case.
		/// </summary>
		private void SearchAndFixModel(string make)
		{
			_skipEventOnLostFocus = true;
			make = make.Trim();
			if (make == string.Empty)
			{
				SelectedItem = null;
				Text = String.Empty;
				if (_modelComboBox != null)
				{
					_modelComboBox.Items.Clear();
					_modelComboBox.Text = string.Empty;
				}
			}
			else
			{
				var foundMake = Makes[make];
				if (foundMake == null)
				{
					if (MessageBox.Show(string.Format(Properties.Resources.VehicleMakeComboBox_CheckAndCreateMake, make), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						Makes.Add(make);
						foundMake = Makes[make];
						// Items are rebuilt so that the new make appears in its sorted position
						// before it is selected.
						RefreshMakes(foundMake);
					}
					else
					{
						SelectedItem = null;
						Text = String.Empty;
					}
				}
				else
					SelectedItem = foundMake;
			}

			_skipEventOnLostFocus = false;

			OnSelectedMakeChanged(this, null);
		}
		#endregion
		#region Events
		protected void OnSelectedMakeChanged(object sender, EventArgs args)
		{
			if (_selectedMakeChangedHandlers != null)
				_selectedMakeChangedHandlers(sender, args);
		}
		#endregion
	}
}
