/*
 * A sorted combo box that lists the models of one make, supplied through the Make property. Typing
 * auto-completes against that make's models. Return or losing focus runs SearchAndFixModel, which
 * matches the typed model or offers to add it. A change of selected index raises
 * SelectedModelChanged.
 */
using System.Windows.Forms;
using System;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa.Common
{
	public class VehicleModelComboBox : ComboBox
	{
		#region Members
		private bool _skipEventOnLostFocus = false;

		private Make _make = null;

		private EventHandler _selectedModelChangedHandlers = null;

		private bool _isAddingChar = true;
		#endregion
		public VehicleModelComboBox()
		{
			Sorted = true;
		}

		#region Properties
		public event EventHandler SelectedModelChanged
		{
			add
			{
				_selectedModelChangedHandlers = (EventHandler)System.Delegate.Combine(_selectedModelChangedHandlers, value);
			}
			
			remove
			{
				_selectedModelChangedHandlers = (EventHandler)System.Delegate.Remove(_selectedModelChangedHandlers, value);
			}
		}

		public Make Make
		{
			set
			{
				// OnMakeChanged runs only when a different make is assigned, but the list is
				// rebuilt on every assignment, including the same make again.
				if (_make != value)
				{
					_make = value;
					OnMakeChanged(null);
				}

				RefreshList();
			}
		}

		public Velbebex.Common.VehicleLibrary.Model SelectedModel
		{
			set
			{
				SelectedItem = value;
			}

			get
			{
				return SelectedItem as Velbebex.Common.VehicleLibrary.Model;
			}
		}
		#endregion
		#region Overrides
		protected override void OnLostFocus(EventArgs args)
		{
			var text = Text.Trim();
			if (!_skipEventOnLostFocus)
			{
				if (SelectedItem == null)
				{
					if (!string.IsNullOrEmpty(text))
						SearchAndFixModel(text);
				}
				else
					Text = SelectedItem.ToString();
			}
			base.OnLostFocus(args);
		}

		protected override void OnSelectedIndexChanged(EventArgs args)
		{
			base.OnSelectedIndexChanged(args);
			OnSelectedModelChanged(this, null);
		}

		/// <summary>
		/// Rebuilds Items from the current make and selects the first model. With no make, or a
		/// make with no models, the text is cleared instead.
		/// </summary>
		protected void RefreshList()
		{
			Items.Clear();
			if (_make != null)
			{
				Items.AddRange(_make.Models.ToArray());
				if (Items.Count > 0)
					SelectedIndex = 0;
				else
					Text = string.Empty;
			}
			else
				Text = string.Empty;
		}

		/// <summary>
		/// Rebuilds the list and selects the given model; SearchAndFixModel calls it right after
		/// adding a model.
		/// </summary>
		protected void RefreshList(Velbebex.Common.VehicleLibrary.Model model)
		{
			Items.Clear();
			if (_make != null)
			{
				Items.AddRange(_make.Models.ToArray());
				SelectedItem = model;
			}
			else
				Text = string.Empty;
		}

		protected override void OnKeyDown(KeyEventArgs args)
		{
			_isAddingChar = true;

			if (args.KeyCode == Keys.Return)
			{
				SearchAndFixModel(Text);
				args.Handled = true;
			}
			else if (args.KeyCode == Keys.Back || args.KeyCode == Keys.Delete)
			{
				_isAddingChar = false;
			}

			base.OnKeyDown(args);
		}

		/// <summary>
		/// Empty hook for derived classes; it is called only when Make changes to a different
		/// value.
		/// </summary>
		protected virtual void OnMakeChanged(EventArgs args)
		{
		}

		protected override void OnTextUpdate(EventArgs args)
		{
			var text = Text.TrimStart();
			if(_isAddingChar)
			{
				// With empty text or no make set, the else branch warns the user and clears the
				// text, then returns before base.OnTextUpdate, so TextUpdate subscribers are not
				// notified.
				if (text != string.Empty && _make != null)
				{
					var items = _make.Models.StartsWith(text);
					if (items.Length > 0)
					{
						Text = items[0].Name;
						Select(text.Length, items[0].Name.Length - text.Length);
					}
				}
				else
				{
					MessageBox.Show("Please Set a Model First","Warning",MessageBoxButtons.OK);
					Text = string.Empty;
					return;
				}
			}

			base.OnTextUpdate(args);
		}
		#endregion
		/// <summary>
		/// Follows the same steps as the make combo's lookup, but a make is required: without one,
		/// a non-empty name is ignored. Adding a model also sets the make's InLibrary flag before
		/// the list is rebuilt with the new model selected.
		/// </summary>
		private void SearchAndFixModel(string model)
		{
			_skipEventOnLostFocus = true;
			model = model.Trim();
			if (model == string.Empty)
			{
				SelectedItem = null;
				Text = String.Empty;
			}
			else
			{
				if (_make != null)
				{
					var foundModel = _make.Models[model];
					if (foundModel == null)
					{
						if (MessageBox.Show(Properties.Resources.MessagePart_CouldNotFindModel + " " + model + ". " + Properties.Resources.MessagePart_QueryToAddLib, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						{
							_make.Models.Add(model);
							_make.InLibrary = true;
							foundModel = _make.Models[model];
							RefreshList(foundModel);
						}
						else
						{
							SelectedItem = null;
							Text = String.Empty;
						}
					}
					else
						SelectedItem = foundModel;
				}
			}
			// The flag is cleared and SelectedModelChanged is raised after every lookup, even when
			// the selection did not change.
			_skipEventOnLostFocus = false;

			OnSelectedModelChanged(this, null);
		}
		#region Event
		protected void OnSelectedModelChanged(object sender, EventArgs args)
		{
			if (_selectedModelChangedHandlers != null)
			{
				_selectedModelChangedHandlers(sender, args);
			}
		}
		#endregion
	}
}
