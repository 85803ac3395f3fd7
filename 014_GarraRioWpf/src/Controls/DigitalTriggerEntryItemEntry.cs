using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// A specialized class just to deal with the "editing" aspect of a single digital "point"
    /// </summary>
    internal sealed class DigitalTriggerEntryItemEntry : TextBox
    {
        /// <summary>
        /// The <see cref="DependencyProperty" /> backing value for the <see cref="Property" /> <see
        /// langword="string" />
        /// </summary>
        public static readonly DependencyProperty TextValueProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemEntry>(
                    item => item.Property!),
                typeof(string), typeof(DigitalTriggerEntryItemEntry));

        /// <summary>
        /// The <see cref="DependencyProperty" /> backing value for the <see
        /// cref="DeletePoint" /> <see langword="bool" />
        /// </summary>
        public static readonly DependencyProperty DeletePointProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<
                    DigitalTriggerEntryItemEntry>(item => item.DeletePoint), typeof(bool),
                typeof(DigitalTriggerEntryItemEntry));

        /// <summary>
        /// The <see cref="DependencyProperty" /> backing value for the <see cref="Index" /> <see
        /// langword="int" />
        /// </summary>
        private static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<
                    DigitalTriggerEntryItemEntry>(item => item.Index), typeof(int),
                typeof(DigitalTriggerEntryItemEntry));

        /// <summary>
        /// The <see cref="RoutedEvent" /> backing value for the <see
        /// cref="PointChanged" /> event
        /// </summary>
        public static readonly RoutedEvent PointChangedEvent =
            EventManager.RegisterRoutedEvent("AnotherPointInterval", RoutingStrategy.Tunnel,
                typeof(PassFocusHandler),
                typeof(DigitalTriggerEntryItemView));

        /// <summary>
        /// The text of the point being edited
        /// </summary>
        public string Property
        {
            // Property is stored in TextValueProperty, which is registered under the name
            // "Property", so bindings target Property.
            get => (string)GetValue(TextValueProperty);
            set => SetValue(TextValueProperty, value);
        }

        /// <summary>
        /// Indicates that the point should be deleted
        /// </summary>
        public bool DeletePoint
        {
            get => (bool)GetValue(DeletePointProperty);
            set => SetValue(DeletePointProperty, value);
        }

        /// <summary>
        /// The index of the point being edited
        /// </summary>
        public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DigitalTriggerEntryItemEntry()
        {
            // The paste filter is attached on Loaded, not here, and removed again on Unloaded.
            Loaded += DigitalTriggerEntryItemEntry_Loaded;
            Unloaded += DigitalTriggerEntryItemEntry_Unloaded;
        }

        /// <summary>
        /// Handles the <see cref="Loaded" /> event
        /// </summary>
        /// <param name="sender">The object invoking the event</param>
        /// <param name="e">The event information</param>
        private void DigitalTriggerEntryItemEntry_Loaded(object sender, RoutedEventArgs e) => DataObject.AddPastingHandler(this, OnClipboardPaste);

        /// <summary>
        /// Handles the <see cref="Unloaded" /> event
        /// </summary>
        /// <param name="sender">The object invoking the event</param>
        /// <param name="e">The event information</param>
        private void DigitalTriggerEntryItemEntry_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded detaches only the paste filter; Loaded attaches it again.
            DataObject.RemovePastingHandler(this, OnClipboardPaste);
        }

        /// <inheritdoc />
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            var input = e.Text;
            // Each text composition replaces the whole point rather than inserting at the caret.
            // Marking it handled keeps TextBox from also inserting the text.
            Property = input;
            e.Handled = true;
            // Every typed entry moves on to Index + 1, so each point takes one composition before
            // focus passes to the next.
            DoValidateAndAdvance();
        }

        /// <inheritdoc />
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                {
                    //
                    // Clear the edited point, and when it was already empty step back and reset
                    // the previous point
                    var oldPropValue = Property;
                    // The first Backspace only clears the point. Only when the old value equalled
                    // DefaultPointEntryTextBoxValue does it step back to Index - 1, with
                    // emptyPoint set so the previous point is reset.
                    Property = string.Empty; // Clear out the entry
                    e.Handled = true;

                    if (oldPropValue == DigitalTriggerHelpers.DefaultPointEntryTextBoxValue)
                    {
                        DoValidateAndAdvance(false, true);
                    }

                    break;
                }
                case Key.Enter:
                    // Enter commits an empty point and advances, the same as typing an empty
                    // entry.
                    Property = string.Empty;
                    e.Handled = true;
                    DoValidateAndAdvance();
                    break;

                case Key.Up:
                    e.Handled = true;
                    // Up steps back to Index - 1 and leaves the current text unchanged.
                    DoValidateAndAdvance(false);
                    break;

                case Key.Down:
                    e.Handled = true;
                    // Down steps forward to Index + 1 and leaves the current text unchanged.
                    DoValidateAndAdvance();
                    break;

                case Key.Delete:
                    // Delete raises no event. It only sets DeletePoint, so removal depends on
                    // whatever observes that property.
                    DeletePoint = true;
                    e.Handled = true;
                    break;
            }

            // The base handler still runs for every key, including the ones marked handled above.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Occurs when a point-interval selector change / advance has occurred
        /// </summary>
        public event PassFocusHandler? PointChanged
        {
            add => AddHandler(PointChangedEvent, value);
            remove => RemoveHandler(PointChangedEvent, value);
        }

        /// <summary>
        /// Raises the <see cref="PointChanged" /> event
        /// </summary>
        /// <param name="isForward">
        /// When <see langword="true" /> indicates the interval should advance forwards in time, and
        /// when <see langword="false" /> backwards in time.
        /// </param>
        /// <param name="emptyPoint">
        /// When <see langword="true" /> when using a non-empty digital point 
        /// in multikey digital toggle modes we need to indicate to the 
        /// receiving view model that we need to reset the point with no bits flipped.
        /// </param>
        private void DoValidateAndAdvance(bool isForward = true, bool emptyPoint = false)
        {
            // Advance the index forwards or backwards
            var offset = isForward ? Index + 1 : Index - 1;

            // Raise the event
            var eventArgs = new ItemRoutedEventArgs(PointChangedEvent, offset, emptyPoint);

            // The offset is not range-checked. For example, Up at Index 0 sends -1, and Down on
            // the last point sends one past the end, so receivers must bound it. The event tunnels
            // from the root down.
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Inspects the clipboard for content before allowing a paste so that the pasted content
        /// can be validated before overriding the digital trigger text. This handler will remove invalid 
        /// digital trigger point characters from it's input before doing so.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            // When there is no Unicode text, the paste is not cancelled, so TextBox's default
            // paste goes ahead.
            if (!(e.SourceDataObject.GetData(DataFormats.UnicodeText) is string pastedContent))
            {
                return;
            }

            //
            // We could potentially pass anything in here from the clipboard so lets sanitize for
            // only the characters that'd be valid.
            var sanitizedInput = Regex.Replace(pastedContent, DigitalTriggerHelpers.ValidEntriesPattern, string.Empty);

            // The raw paste is cancelled, so only the filtered string reaches Property.
            // Regex.Replace removes every match of ValidEntriesPattern. Unlike typing, pasting
            // raises no PointChanged, and the result may be empty.
            e.CancelCommand();

            Property = sanitizedInput;
        }

        /// <summary>
        /// Handles actually focusing on this element
        /// </summary>
        /// <param name="allowClearingPoints">
        /// When <see langword="true" /> indicates the point editor hasn't been focused on 
        /// programmatically and the editing point shall be wiped clear 
        /// with each new focus as expected with the native digital trigger UI element
        /// </param>
        public void FocusAndClear(bool allowClearingPoints)
        {
            // With false, the current text survives, so programmatic focus does not wipe the
            // point.
            if (allowClearingPoints)
            {
                Property = string.Empty;
            }

            Focus();
        }
    }
}
