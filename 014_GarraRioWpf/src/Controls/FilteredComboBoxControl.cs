/*
 * Extends the combo box so that typing in its editable text box filters and orders the items.
 * FilterItem is set as the Filter of the items source's default collection view. An
 * AutoCompleteListBoxComparer, given the current text, is set as that view's CustomSort. The view
 * is hooked when the source changes or the control loads, and unhooked on unload or when the
 * source is replaced. Key handlers refresh the view after each text change, open or close the
 * drop-down, select an item whose text matches, and on Escape restore the text stored at the last
 * key release.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.AutoCompleteListBox;

namespace GarraRio.Wpf.Controls
{
    internal sealed class FilteredComboBoxControl : ComboBox
    {
        /// <summary>
        /// Defaults to true; when false, FilterItem lets every item through, though the comparer
        /// still receives the text.
        /// </summary>
        public  static readonly DependencyProperty AllowFilterProperty = DependencyProperty.Register(((Expression<Func<FilteredComboBoxControl, object?>>)(obj => (object) obj.AllowFilter)).GetPropertyNameFromTypedExpression(), typeof (bool), typeof (FilteredComboBoxControl), new PropertyMetadata(true));
        /// <summary>
        /// Each change copies the new value into the comparer's SortingEnabled and refreshes, so
        /// the order updates at once.
        /// </summary>
        public static readonly DependencyProperty AllowSortingProperty = DependencyProperty.Register(((Expression<Func<FilteredComboBoxControl, object?>>)(obj => (object) obj.AllowSorting)).GetPropertyNameFromTypedExpression(), typeof (bool), typeof (FilteredComboBoxControl), new PropertyMetadata(true, (PropertyChangedCallback) ((d, e) =>
        {
            if (d is not FilteredComboBoxControl boxControl)
                return;
            boxControl.OnAllowSortingChanged(e);
        })));
        /// <summary>
        /// Text as of the last key release; Escape restores it, and ClearFilter empties it.
        /// </summary>
        private string _checkTextValidity = string.Empty;
        /// <summary>
        /// Text as of the last key press; OnKeyUp refreshes only when the text differs from it.
        /// </summary>
        private string _checkTextFocusOut = string.Empty;
        private readonly AutoCompleteListBoxComparer _comparer = new AutoCompleteListBoxComparer();

        public FilteredComboBoxControl()
        {
            this.Loaded += new RoutedEventHandler(this.OnLoadedAttachFilter);
            this.Unloaded += new RoutedEventHandler(this.OnUnloadedDetachFilter);
        }

        /// <summary>
        /// Puts the filter back on load, since an earlier unload removed it; the comparer is not
        /// set here.
        /// </summary>
        private void OnLoadedAttachFilter(object sender, RoutedEventArgs e)
        {
            if (this.ItemsSource == null || !(CollectionViewSource.GetDefaultView(this.ItemsSource) is ICollectionView view))
                return;
            view.Filter = new Predicate<object>(this.FilterItem);
        }

        private void OnUnloadedDetachFilter(object sender, RoutedEventArgs e)
        {
            if (this.ItemsSource != null && CollectionViewSource.GetDefaultView(this.ItemsSource) is ICollectionView view)
                view.Filter -= new Predicate<object>(this.FilterItem);
        }

        /// <summary>
        /// Looked up from the applied template on every access, so it is null before the template
        /// is applied or when the template lacks this part.
        /// </summary>
        protected TextBox? EditableTextBox => this.GetTemplateChild("PART_EditableTextBox") as TextBox;

        public bool AllowFilter
        {
            get => (bool) this.GetValue(FilteredComboBoxControl.AllowFilterProperty);
            set => this.SetValue(FilteredComboBoxControl.AllowFilterProperty, value);
        }

        private void OnAllowSortingChanged(DependencyPropertyChangedEventArgs e)
        {
            this._comparer.SortingEnabled = (bool) e.NewValue;
            this.RefreshFilter();
        }

        public bool AllowSorting
        {
            get => (bool) this.GetValue(FilteredComboBoxControl.AllowSortingProperty);
            set => this.SetValue(FilteredComboBoxControl.AllowSortingProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (!(this.Template.FindName("PART_Popup", this) is Popup popup))
                return;
            popup.Placement = PlacementMode.Custom;
            popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(FilteredComboBoxControl.GetPopupPlacement);
        }

        /// <summary>
        /// Places the popup under the target with both right edges aligned; e.g. a 200-wide popup
        /// under a 120-wide box is placed at x = -80, y = box height.
        /// </summary>
        private static CustomPopupPlacement[] GetPopupPlacement(
          Size popupSize,
          Size targetSize,
          Point point)
        {
            return new CustomPopupPlacement[1]
            {
                new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.Vertical)
            };
        }

        protected override void OnItemsSourceChanged(
          IEnumerable oldValue,
          IEnumerable newValue)
        {
            if (newValue != null)
            {
                ICollectionView defaultView = CollectionViewSource.GetDefaultView(newValue);
                // The filter and comparer hook only the default view, so any other view over the
                // same source stays unfiltered. The default view is shared with every other
                // control over the same source, so the filter is set, not added to theirs.
                defaultView.Filter = new Predicate<object>(this.FilterItem);
                // The text goes to the comparer before CustomSort is set, because setting
                // CustomSort sorts the view at once; only a ListCollectionView gets the sort.
                this._comparer.Filter = this.Text;
                if (defaultView is ListCollectionView listCollectionView)
                    listCollectionView.CustomSort = this._comparer;
            }
            if (oldValue != null && CollectionViewSource.GetDefaultView(oldValue) is ICollectionView oldDefaultView)
                oldDefaultView.Filter -= new Predicate<object>(this.FilterItem);
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    this.IsDropDownOpen = false;
                    break;
                // Escape drops the selection and restores the text stored at the last key release.
                case Key.Escape:
                    this.IsDropDownOpen = false;
                    this.SelectedIndex = -1;
                    this.Text = this._checkTextValidity;
                    break;
                default:
                    if (e.Key == Key.Down)
                        this.IsDropDownOpen = true;
                    // Every other key moves focus to the text box before the base handler runs, so
                    // typing lands in the editable text.
                    this.EditableTextBox?.Focus();
                    base.OnPreviewKeyDown(e);
                    break;
            }
            this._checkTextFocusOut = this.Text;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Arrow keys return before any refiltering or text matching, and _checkTextValidity is
            // left unchanged.
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    this.ClearFilter();
                    return;
                case Key.Up:
                case Key.Down:
                    return;
            }
            if (this.Text != this._checkTextFocusOut)
            {
                // Refreshing can make the combo box rewrite its text to match the selection, so
                // the typed text is saved and written back.
                string text = this.Text;
                this.RefreshFilter();
                this.Text = text;
                // When the selected item no longer equals the typed text, the selection is
                // dropped; that can clear the text, so it is restored again.
                if (this.SelectedIndex != -1 && this.Text != this.Items[this.SelectedIndex].ToString())
                {
                    this.SelectedIndex = -1;
                    this.Text = text;
                }
                if (this.Items.Count == 0)
                    this.IsDropDownOpen = false;
                else
                {
                    this.IsDropDownOpen = true;
                    this.EditableTextBox?.Focus();
                }
                if (this.EditableTextBox != null)
                {
                    // Clears any selected text and moves the caret to the end, so the next
                    // keystroke appends instead of replacing.
                    this.EditableTextBox.Select(0, 0);
                    this.EditableTextBox.SelectionStart = this.Text.Length;
                }
            }

            // Selects the item equal to the typed text, ignoring case and outer spaces; with
            // duplicates the last match wins.
            for (int index = 0; index < this.Items.Count; ++index)
            {
                if (this.Text.ToLowerInvariant().Trim().Equals(this.Items[index].ToString()!.ToLowerInvariant().Trim()))
                    this.SelectedIndex = index;
            }
            base.OnKeyUp(e);
            this._checkTextValidity = this.Text;
        }

        public void RefreshFilter()
        {
            if (this.ItemsSource == null)
                return;
            this._comparer.Filter = this.Text;
            // Another control over the same source may have set its own filter and comparer on
            // the shared default view, so this control's are put back. The deferral makes that one
            // refresh, run when it ends, as a second one could filter by text the first rewrote.
            if (CollectionViewSource.GetDefaultView(this.ItemsSource) is ListCollectionView view)
            {
                using (view.DeferRefresh())
                {
                    view.Filter = new Predicate<object>(this.FilterItem);
                    view.CustomSort = this._comparer;
                }
            }
        }

        /// <summary>
        /// The stored text is emptied so that a later Escape restores an empty box.
        /// </summary>
        private void ClearFilter()
        {
            this._checkTextValidity = string.Empty;
            this.RefreshFilter();
        }

        private bool FilterItem(object obj)
        {
            if (!this.AllowFilter)
                return true;
            if (obj == null)
                return false;
            // Matching is case-insensitive substring search, and empty text shows all; e.g. "an"
            // keeps "Banana" but drops "Cherry".
            return this.Text.Length == 0 || obj.ToString()!.ToLower().Contains(this.Text.ToLower());
        }
    }
}
