/*
 * Implements a drop-down picker: a button shows the chosen item's name or a placeholder, and a
 * popup holds a text box above a list that FilteredCombo narrows as the user types. Items come in
 * through ItemsSource, which is handed on to FilteredCombo. Results go out through SelectedItem
 * and FilterString. Enter, a list click, the clear button and the add button can all lead to
 * SelectedItem being set, and its change callback then syncs the text box, list and button.
 * Dependency property callbacks forward to instance methods that touch the named XAML elements.
 * The handlers attached in the constructor are detached again by Dispose.
 */
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.AutoCompleteListBox;
using Binding = System.Windows.Data.Binding;
#pragma warning disable 660,661


namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for AutoCompleteListBox.xaml
	/// </summary>
	internal sealed partial class AutoCompleteListBox : IDisposable
	{

		/// <summary>
		/// Set only while PopupOpened selects the list item itself. While it is true,
		/// PopupListBoxSelectionChanged still copies the item into the text box, button and
		/// SelectedItem, but it leaves the popup open, so the popup does not close at the moment it
		/// opens.
		/// </summary>
		private bool MakeSureSelectionChangedDoesNotDoAnything;

		#region Dependency property and get/set block

		public static readonly DependencyProperty ItemsSourceProperty;
		public System.Collections.IEnumerable ItemsSource
		{
			get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly DependencyProperty SelectedItemProperty;
		/// <summary>
		/// The ClearBtn and text-box updates below run only for writes through this wrapper. WPF
		/// bindings and styles call SetValue directly, so for them OnSelectedItemChanged is the
		/// only reaction.
		/// </summary>
		public AutoCompleteListBoxListItem SelectedItem
		{

			get { return (AutoCompleteListBoxListItem) GetValue(SelectedItemProperty); }
			set
			{
				if (value != null)
				{
					ClearBtn.IsEnabled = true;
				}
				else
				{
					// Clearing the text raises TextChanged before SetValue runs, so the filter is
					// reset to empty while the old item is still the property value.
					NotComboPopupTextEntryBox.Text = string.Empty;
					ClearBtn.IsEnabled = false;
				}
				SetValue(SelectedItemProperty, value); 
			}
		}

		public static readonly DependencyProperty ValueWhenNullProperty;
		public string ValueWhenNull
		{
			get { return (string) GetValue(ValueWhenNullProperty); }
			set { SetValue(ValueWhenNullProperty, value);}
		}

		public static readonly DependencyProperty OverrideWidthOfPopupProperty;
		public bool OverrideWidthOfPopup
		{
			get { return (bool) GetValue(OverrideWidthOfPopupProperty); }
			set { SetValue(OverrideWidthOfPopupProperty, value);}
		}

		public static readonly DependencyProperty IconResourceIdProperty;
		public string IconResourceId
		{
			get { return (string) GetValue(IconResourceIdProperty); }
			set { SetValue(IconResourceIdProperty, value); }
		}

		/// <summary>
		/// Computed on every read: a null or empty IconResourceId gives false, and any other string
		/// gives true.
		/// </summary>
		public bool ShowIcons
		{
			get { return string.IsNullOrEmpty(IconResourceId) == false; }
		}

		public static readonly DependencyProperty PopupWidthProperty;
		public double PopupWidth
		{
			get { return (double) GetValue(PopupWidthProperty); }
			set { SetValue(PopupWidthProperty, value); }
		}


		/// <summary>
		/// Computed on every read from PopupWidth; for example, a PopupWidth of 200 gives rows 190
		/// wide.
		/// </summary>
		public double RowItemWidth
		{
			get { return PopupWidth - 10; }
		}


		public static readonly DependencyProperty ShowAddButtonProperty;
		public bool ShowAddButton
		{
			get { return (bool) GetValue(ShowAddButtonProperty); }
			set
			{
				SetValue(ShowAddButtonProperty, value);
			}
		}


		public static readonly DependencyProperty ShowDeleteButtonProperty;
		public bool ShowDeleteButton
		{
			get { return (bool) GetValue(ShowDeleteButtonProperty); }
			set { SetValue(ShowDeleteButtonProperty, value); }
		}


		public static readonly DependencyProperty AllowFilterProperty;
		public bool AllowFilter
		{
			get { return (bool) GetValue(AllowFilterProperty); }
			set { SetValue(AllowFilterProperty, value);}
		}



	
		public static readonly DependencyProperty AllowSortingProperty;
		public bool AllowSorting
		{
			get { return (bool) GetValue(AllowSortingProperty); }
			set { SetValue(AllowSortingProperty, value); }
		}


		public static readonly DependencyProperty SimpleListProperty;
		public bool SimpleList
		{
			get { return (bool) GetValue(SimpleListProperty); }
			set { SetValue(SimpleListProperty, value);}
		}

		
		public static readonly DependencyProperty FilterStringProperty;
		public string FilterString
		{
			get { return (string) GetValue(FilterStringProperty); }
			set { SetValue(FilterStringProperty, value);}
		}

		public static readonly DependencyProperty AddCommandProperty;
		public ICommand AddCommand
		{

			get { return (ICommand)GetValue(AddCommandProperty); }
			set { SetValue(AddCommandProperty, value);}
		}

		public static readonly DependencyProperty DeleteCommandProperty;
		public ICommand DeleteCommand
		{
			get { return (ICommand)GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		#endregion

		#region Dependency Property reaction methods


		private static void ReactToItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToItemsSourcePropertyChanged(e);
			}	
		}
		/// <summary>
		/// Flipping AllowFilter to false runs ReactToAllowFilterChanged, which turns
		/// FilteredCombo's filtering off while the new source is assigned. Flipping it back to true
		/// turns filtering on again. In the first branch AllowFilter therefore always ends true.
		/// </summary>
		private void ReactToItemsSourcePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (AllowFilter)
			{
				AllowFilter = false;
				FilteredCombo.ItemsSource = (System.Collections.IEnumerable)e.NewValue;
				AllowFilter = true;
			}
			else
			{
				FilteredCombo.ItemsSource = (System.Collections.IEnumerable)e.NewValue;
			}
		}


		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{

				(d as AutoCompleteListBox).OnSelectedItemChanged(e);
			}
		}
		/// <summary>
		/// The null path sets FilterString to empty, which clears the text box through
		/// ReactToFilterStringChanged and refilters with empty text. It then shows ValueWhenNull,
		/// deselects the list and scrolls to the first row. The non-null path puts the name in the
		/// text box, which refilters. If the item is in the list, selecting it runs
		/// PopupListBoxSelectionChanged, which closes the popup. That handler's own write of
		/// SelectedItem causes no second callback, because the value is unchanged.
		/// </summary>
		private void OnSelectedItemChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				FilterString = string.Empty;
				ClearBtn.IsEnabled = false;
				PopupButtonHidden.Content = ValueWhenNull;
				NotComboPopupTextEntryBox.Text = string.Empty;
				NotComboListView.SelectedIndex = -1;
				NotComboListView.SelectedItem = null;


				if (NotComboListView.Items.Count > 0)
				{
					NotComboListView.ScrollIntoView(NotComboListView.Items[0]);
				}

			}
			else
			{
				var selectedItem = (AutoCompleteListBoxListItem)e.NewValue;
				NotComboPopupTextEntryBox.Text = selectedItem.Name;
				NotComboListView.SelectedItem = selectedItem;
				PopupButtonHidden.Content = selectedItem.Name;
				return;
			}
		}


		private static void ReactToValueWhenNullChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToValueWhenNullChange(e);
			}
		}
		/// <summary>
		/// Updates the button only while nothing is selected, so a selected item's name keeps
		/// priority. A null new value is ignored, and the old placeholder stays shown.
		/// </summary>
		private void ReactToValueWhenNullChange(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				if(SelectedItem == null)
				{
					PopupButtonHidden.Content = (string) e.NewValue;
				}
				
			}
		}


		private static void ReactToShowAddButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToShowAddButtonChanged(e);
			}
		}
		/// <summary>
		/// Collapsed rather than Hidden, so the button also gives up its layout space.
		/// </summary>
		private void ReactToShowAddButtonChanged(DependencyPropertyChangedEventArgs e)
		{

			if (e.NewValue != null)
			{
				if ((bool)e.NewValue)
				{
					AddNewButton.Visibility = Visibility.Visible;
				}
				else
				{
					AddNewButton.Visibility = Visibility.Collapsed;
				}
				
			}
		}


		private static void ReactToShowDeleteButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToShowDeleteButtonChanged(e);
			}
		}
		private void ReactToShowDeleteButtonChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				if ((bool)e.NewValue)
				{
					DeleteButton.Visibility= Visibility.Visible;
				}
				else
				{
					DeleteButton.Visibility=Visibility.Collapsed;
				}
				
			}
		}


		private static void ReactToAllowFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToAllowFilterChanged(e);
			}
		}
		private void ReactToAllowFilterChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				if ((bool)e.NewValue)
				{
					FilteredCombo.AllowFilter = true;
				}
				else
				{
					FilteredCombo.AllowFilter = false;
				}
		
			}
		}


		private static void ReactToAllowSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToAllowSortingChanged(e);
			}
		}
		/// <summary>
		/// Forwards the value as it is. A bool property never delivers null, so no check is needed.
		/// </summary>
		private void ReactToAllowSortingChanged(DependencyPropertyChangedEventArgs e)
		{
			FilteredCombo.AllowSorting = (bool)e.NewValue;
		}


		private static void ReactToSimpleListChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToSimpleListChange(e);
			}
		}
		/// <summary>
		/// Only the true case acts. It writes FilteredCombo.AllowFilter directly, so the
		/// AllowFilter property keeps its own value. Any later change of AllowFilter writes
		/// FilteredCombo.AllowFilter again, and so does the toggle done when ItemsSource changes. A
		/// later change of ShowAddButton or ShowDeleteButton likewise shows those buttons again. A
		/// false value changes nothing.
		/// </summary>
		private void ReactToSimpleListChange(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				if ((bool)e.NewValue)
				{
					FilteredCombo.AllowFilter = false;
					AddNewButton.Visibility = Visibility.Collapsed;
					DeleteButton.Visibility = Visibility.Collapsed;
					NotComboPopupTextEntryBox.Visibility = Visibility.Collapsed;
					ClearBtn.Visibility = Visibility.Collapsed;
				}
			}

		}


		private static void ReactToFilterStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is AutoCompleteListBox)
			{
				(d as AutoCompleteListBox).ReactToFilterStringChanged(e);
			}
		}
		private void ReactToFilterStringChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				NotComboPopupTextEntryBox.Text =(string) e.NewValue;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// WPF runs a PropertyChangedCallback only when a value changes, never for the metadata
		/// default. Until a property is set to a value different from its default here, the initial
		/// state of AddNewButton, DeleteButton and FilteredCombo comes from the XAML, not from
		/// these callbacks.
		/// </summary>
		static AutoCompleteListBox()
		{
			ItemsSourceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.ItemsSource), typeof(System.Collections.IEnumerable), typeof(AutoCompleteListBox), new PropertyMetadata(null, new PropertyChangedCallback(ReactToItemsSourcePropertyChanged)));
			SelectedItemProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.SelectedItem), typeof(AutoCompleteListBoxListItem), typeof(AutoCompleteListBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemChanged)));
			ValueWhenNullProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.ValueWhenNull), typeof(string), typeof(AutoCompleteListBox), new PropertyMetadata(string.Empty, new PropertyChangedCallback(ReactToValueWhenNullChange)));
			OverrideWidthOfPopupProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.OverrideWidthOfPopup), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(false));
			IconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.IconResourceId), typeof(string), typeof(AutoCompleteListBox), new PropertyMetadata(""));
			// The default width is read from a new Dimensions instance once, when the type is
			// first used.
			PopupWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.PopupWidth), typeof(double), typeof(AutoCompleteListBox), new PropertyMetadata((double)new Dimensions().AutoCompleteListBoxItemWidth));
			ShowAddButtonProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.ShowAddButton), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(true, new PropertyChangedCallback(ReactToShowAddButtonChanged)));
			ShowDeleteButtonProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.ShowDeleteButton), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(true, new PropertyChangedCallback(ReactToShowDeleteButtonChanged)));
			AllowFilterProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.AllowFilter), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(true, new PropertyChangedCallback(ReactToAllowFilterChanged)));
			AllowSortingProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.AllowSorting), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(true, new PropertyChangedCallback(ReactToAllowSortingChanged)));
			SimpleListProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.SimpleList), typeof(bool), typeof(AutoCompleteListBox), new PropertyMetadata(false, new PropertyChangedCallback(ReactToSimpleListChange)));
			FilterStringProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.FilterString), typeof(string), typeof(AutoCompleteListBox), new PropertyMetadata(string.Empty, new PropertyChangedCallback(ReactToFilterStringChanged)));
			// AddCommand and DeleteCommand have no callback; the constructor binds the buttons'
			// Command to them.
			AddCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.AddCommand), typeof(ICommand), typeof(AutoCompleteListBox));
			DeleteCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.DeleteCommand), typeof(ICommand), typeof(AutoCompleteListBox));
		}

		public AutoCompleteListBox()
		{
			
			// Must run first, because the named elements used below and in every callback are
			// created here.
			InitializeComponent();
			ClearBtn.IsEnabled = false;
			// Called once here. Calling it again with true would attach each handler a second
			// time.
			EnableAsynchronousFiltering(true);
			// With the control as its own DataContext, the path-only Bindings below resolve
			// DeleteCommand and AddCommand on this control, so a command set by the parent reaches
			// the button.
			DataContext = this;

			DeleteButton.SetBinding(ButtonBase.CommandProperty, new Binding(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.DeleteCommand)));
			AddNewButton.SetBinding(ButtonBase.CommandProperty, new Binding(ExpressionExtensions.GetPropertyNameFromTypedExpression<AutoCompleteListBox>(x => x.AddCommand)));

			
		}
		#endregion

		#region Methods

		/// <summary>
		/// True attaches and false detaches the same six handlers; Dispose calls it with false.
		/// </summary>
		private void EnableAsynchronousFiltering(bool enabled)
		{
			if (enabled)
			{
				NotComboPopupTextEntryBox.MouseDoubleClick +=PopupListBoxMouseDoubleClick;
				NotComboPopupTextEntryBox.TextChanged +=PopupListBoxTextChanged;
				NotComboPopupTextEntryBox.KeyUp +=TextEntryBoxKeyUp;
				NotComboListView.SelectionChanged +=PopupListBoxSelectionChanged;
				ClearBtn.Click +=ClearFilteredComboBoxClick;
				Popup.Opened +=PopupOpened;
			}
			else
			{
				NotComboPopupTextEntryBox.MouseDoubleClick -= PopupListBoxMouseDoubleClick;
				NotComboPopupTextEntryBox.TextChanged -= PopupListBoxTextChanged;
				NotComboPopupTextEntryBox.KeyUp -= TextEntryBoxKeyUp;
				NotComboListView.SelectionChanged -= PopupListBoxSelectionChanged;
				ClearBtn.Click -= ClearFilteredComboBoxClick;
				Popup.Opened -= PopupOpened;
			}
		}

		/// <summary>
		/// Enter accepts the only remaining row. For example, typing "pe" leaves just "Pear", and
		/// Enter sets SelectedItem to it; OnSelectedItemChanged then selects it in the list, which
		/// closes the popup. With zero or several rows, Enter selects nothing but is still marked
		/// handled.
		/// </summary>
		private void TextEntryBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				e.Handled = true;

				if (NotComboListView.Items.Count == 1)
				{
					SelectedItem = (AutoCompleteListBoxListItem)NotComboListView.Items[0];
				}

			}
		}


		private void PopupOpened(object sender, EventArgs e)
		{
			// This handles a SelectedItem that is set but not shown as selected in the list, for
			// instance after it was set from outside while the item was filtered out.
			if (SelectedItem != null && NotComboListView.SelectedItem == null)
			{
				// Matches through SelectedItemIsTheSame, so an instance in ItemsSource with the
				// same Name is accepted; when names repeat, the first one wins. Relies on
				// ItemsSource being set and holding only AutoCompleteListBoxListItem.
				var item = (ItemsSource.Cast<AutoCompleteListBoxListItem>().ToList().Find(SelectedItemIsTheSame));

				if (item != null)
				{

					// The flag lets the selection handler sync the text and SelectedItem but keeps
					// it from closing the popup that just opened.
					MakeSureSelectionChangedDoesNotDoAnything = true;
					NotComboListView.SelectedItem = item;
					MakeSureSelectionChangedDoesNotDoAnything = false;
				}
			}


			if (NotComboListView.SelectedItem != null)
			{
				// The filter is emptied and refreshed with filtering off, so the full list shows
				// and the selected item is present for ScrollIntoView. The previous filtering
				// setting is restored afterwards.
				var filterWasAllowed = FilteredCombo.AllowFilter;
				FilteredCombo.AllowFilter = false;
				FilteredCombo.Text = string.Empty;
				FilteredCombo.RefreshFilter();
				var res = NotComboListView.SelectedItem as AutoCompleteListBoxListItem;
				if (res != null)
				{
					// Setting the text raises TextChanged while FilteredCombo.AllowFilter is still
					// false. SelectedItem then takes the list's item, which may be the ItemsSource
					// instance found above rather than the earlier object.
					NotComboPopupTextEntryBox.Text = res.Name;
					SelectedItem = (AutoCompleteListBoxListItem)NotComboListView.SelectedItem;
				}

				FilteredCombo.AllowFilter = filterWasAllowed;
				NotComboListView.ScrollIntoView(NotComboListView.SelectedItem);
			}
			// Focus moves to the text box on every opening, so typing filters at once.
			NotComboPopupTextEntryBox.Focus();
		}


		/// <summary>
		/// Ordinal, case-sensitive comparison of names. SelectedItem must be non-null here, which
		/// PopupOpened checks before calling Find.
		/// </summary>
		private bool SelectedItemIsTheSame(AutoCompleteListBoxListItem item)
		{
			return item.Name == SelectedItem.Name;
		}


		private void PopupListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Selecting all the text on a double-click means the next keystroke replaces the whole
			// filter.
			NotComboPopupTextEntryBox.SelectAll();
		}


		/// <summary>
		/// On each keystroke the text goes to FilteredCombo and is applied by RefreshFilter, then
		/// mirrored into FilterString. Its callback writes back the same text, which changes
		/// nothing.
		/// </summary>
		private void PopupListBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox != null)
			{
				FilteredCombo.Text = textBox.Text;
				FilteredCombo.RefreshFilter();
				FilterString = NotComboPopupTextEntryBox.Text;
			}
		}


		/// <summary>
		/// A cleared (null) selection is ignored, so deselecting leaves the text, button and popup
		/// as they are.
		/// </summary>
		private void PopupListBoxSelectionChanged(object sender, RoutedEventArgs e)
		{

			var listView = sender as ListView;
			var selectedListBoxListItem = (listView != null ? listView.SelectedItem : null) as AutoCompleteListBoxListItem;


			if (selectedListBoxListItem != null)
			{
				NotComboPopupTextEntryBox.Text = selectedListBoxListItem != null ? selectedListBoxListItem.Name : null;

				PopupButtonHidden.Content = NotComboPopupTextEntryBox.Text;
				SelectedItem = listView.SelectedItem as AutoCompleteListBoxListItem;

				if (MakeSureSelectionChangedDoesNotDoAnything) return;

				Popup.IsOpen = false;
			}
		}


		/// <summary>
		/// Rebuilds the item list with the typed name appended, unless a name already matches after
		/// lowercasing and trimming. For example, " apple " matches "Apple", and the method returns
		/// without any change. "Pear" is added untrimmed, owned by OwnerOfData.User. Empty text is
		/// added too, unless some existing name trims to empty. Assumes ItemsSource is set and
		/// holds only AutoCompleteListBoxListItem.
		/// </summary>
		private void AddNewItemClick(object sender, RoutedEventArgs e)
		{	
			List<AutoCompleteListBoxListItem> items = new List<AutoCompleteListBoxListItem>();

			var exists = false;

			foreach (AutoCompleteListBoxListItem item in ItemsSource)
			{
				if (item.Name.ToLower().Trim().Equals(NotComboPopupTextEntryBox.Text.ToLower().Trim()))
				{
					exists = true;
				}
				else
				{
					// Existing items are copied into a new list, so ItemsSource receives a new
					// collection rather than a modified one.
					items.Add(item);
				}
			}
			
			if(exists) return;

			items.Add(new AutoCompleteListBoxListItem
			{
				Name = NotComboPopupTextEntryBox.Text,
				DataOwner = OwnerOfData.User
			});


			// FilteredCombo is first pointed at the old source and refreshed. Then ItemsSource is
			// replaced with the new list, and its change callback hands that list to
			// FilteredCombo.
			FilteredCombo.ItemsSource = ItemsSource;	
			FilteredCombo.RefreshFilter();
			ItemsSource = items;
			// An exact, case-sensitive match on the untrimmed text finds the new item if the
			// filter shows it. Selecting it runs PopupListBoxSelectionChanged, which sets
			// SelectedItem and closes the popup.
			foreach (AutoCompleteListBoxListItem item in NotComboListView.Items)
			{

				if (item.Name == NotComboPopupTextEntryBox.Text)
				{
					NotComboListView.SelectedItem = item;
				}
				
			}
		}


		/// <summary>
		/// Resets the picker to its empty state: no text, the placeholder on the button, no
		/// selection, and the list scrolled to its top.
		/// </summary>
		private void ClearFilteredComboBoxClick(object sender, RoutedEventArgs e)
		{

			NotComboPopupTextEntryBox.Text = string.Empty;
			PopupButtonHidden.Content = ValueWhenNull;
			// Through the wrapper, this also disables ClearBtn. The change callback resets
			// FilterString and the list selection.
			SelectedItem = null;
			NotComboListView.SelectedItem = null;

			// Guards Items[0], which would throw on an empty list.
			if (NotComboListView.Items.Count <= 0) return;
			NotComboListView.ScrollIntoView(NotComboListView.Items[0]);
			
		}
    

		#region Safer way to dispose of event handler

		/// <summary>
		/// Detaches only the handlers attached in the constructor. After this, the control stops
		/// reacting to typing, Enter, double-clicks, list selection, the clear button and popup
		/// opening.
		/// </summary>
		public void Dispose()
		{
			EnableAsynchronousFiltering(false);
		}
		#endregion

		#endregion
	}
}
