/*
 * Keeps a set of radio buttons mutually exclusive and optionally maps each one to a struct value.
 * AutoCheck is switched off on every added button, so a click goes through RadioButtonOnClickEvent
 * to SetToChecked. SetToChecked flips the Checked flags and fires the cancellable
 * CheckedRadioButtonChanging event, then either fires CheckedRadioButtonChanged or restores the
 * previous button. While that runs, CurrentlyCheckedRadioButton reports the old button, and the
 * property setters throw if called from a Changing handler. Unchecking through
 * UncheckAllRadioButtons, or through a setter value that matches nothing, raises no events.
 */
using QuavoRix.EventTypes;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuavoRix.Windows.Forms.RadioButtonHandling
{
    public class RadioButtonGroupManager<T> where T : struct
    {
        /// <summary>
        /// Insertion order decides which button CurrentlyCheckedRadioButton returns if several are
        /// checked. Buttons missing from _associatedValues report a null value.
        /// </summary>
        private readonly List<RadioButton> _radioButtons = new List<RadioButton>();
        private readonly Dictionary<RadioButton, T> _associatedValues = new Dictionary<RadioButton, T>();
        /// <summary>
        /// Evaluated once per closed generic type, because each T gets its own copy of a static
        /// field in a generic class.
        /// </summary>
        private static readonly bool RunningOnMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// While true, the Checked flags already show the new button, so
        /// CurrentlyCheckedRadioButton returns _checkChangeOldCheckedRadioButton instead.
        /// </summary>
        private bool _checkChangeBeingProcessed;
        private RadioButton? _checkChangeOldCheckedRadioButton;
        /// <summary>
        /// True only while CheckedRadioButtonChanging handlers run; the property setters read it to
        /// refuse changes made from inside those handlers.
        /// </summary>
        private bool _checkedRadioButtonChangingEventFired;
        private event ExtendedCancellableValueChangingEventHandler<RadioButtonAndValue<T?>>? _CheckedRadioButtonChanging;
        private event ExtendedValueChangedEventHandler<RadioButtonAndValue<T?>>? _CheckedRadioButtonChanged;

        public event ExtendedCancellableValueChangingEventHandler<RadioButtonAndValue<T?>>? CheckedRadioButtonChanging
        {
            add => this._CheckedRadioButtonChanging += value;
            remove => this._CheckedRadioButtonChanging -= value;
        }

        public event ExtendedValueChangedEventHandler<RadioButtonAndValue<T?>>? CheckedRadioButtonChanged
        {
            add => this._CheckedRadioButtonChanged += value;
            remove => this._CheckedRadioButtonChanged -= value;
        }

        public RadioButton? CurrentlyCheckedRadioButton
        {
            // Outside a change, this is the first checked button in insertion order, or null when
            // none is checked.
            get => _checkChangeBeingProcessed
                            ? this._checkChangeOldCheckedRadioButton
                            : this._radioButtons.FirstOrDefault(b => b.Checked);
            set
            {
                ThrowExceptionIfCheckChangeBeingCalculated();

                // A null or unregistered button unchecks every button and raises no events. A
                // registered one goes through the full event sequence as a code-behind change.
                if (value is not null && this._radioButtons.Contains(value))
                    this.SetToChecked(value, ValueChangeSource.CodeBehind);
                else
                    this.UncheckAllRadioButtons();
            }
        }

        public T? CurrentValue
        {
            // Null when no button is checked or when the checked one has no associated value.
            get => this.GetAssociatedValue(this.CurrentlyCheckedRadioButton);
            set
            {
                ThrowExceptionIfCheckChangeBeingCalculated();

                if (value is not null)
                {
                    var equalityComparer = EqualityComparer<T>.Default;

                    // With duplicate values, the button chosen is the first match met while
                    // enumerating the dictionary. A null or unmatched value falls through to
                    // unchecking all buttons.
                    foreach (var pair in this._associatedValues)
                    {
                        if (equalityComparer.Equals(value.Value, pair.Value))
                        {
                            // Goes through the property setter, which repeats the guard and then
                            // calls SetToChecked.
                            this.CurrentlyCheckedRadioButton = pair.Key;
                            return;
                        }
                    }
                }

                this.UncheckAllRadioButtons();
            }
        }

        public void AddRadioButton(RadioButton radioButton, T associatedValue)
        {
            this.AddRadioButton(radioButton);
            this._associatedValues[radioButton] = associatedValue;
        }

        public void AddRadioButton(RadioButton radioButton)
        {
            // The first button added starts checked and every later one starts unchecked, so a new
            // group begins with its first button selected.
            radioButton.Checked = this._radioButtons.Count == 0;
            // With AutoCheck off, the control no longer changes Checked on click, which leaves
            // every change to SetToChecked.
            radioButton.AutoCheck = false;
            radioButton.Click += this.RadioButtonOnClickEvent;
            this._radioButtons.Add(radioButton);
        }

        public void RemoveRadioButton(RadioButton radioButton)
        {
            // Checked is left as it is, so removing the checked button leaves the group with no
            // selection.
            radioButton.Click -= this.RadioButtonOnClickEvent;
            _radioButtons.Remove(radioButton);
            _associatedValues.Remove(radioButton);
        }

        public T? GetAssociatedValue(RadioButton? radioButton)
        {
            if (radioButton is not null && this._associatedValues.TryGetValue(radioButton, out T associatedValue))
                return associatedValue;
            else
                return null;
        }

        /// <summary>
        /// Returns true only when the check actually moved. It returns false for a button outside
        /// the group, for one already checked, or when a Changing handler cancels.
        /// </summary>
        public bool SetToChecked(RadioButton radioButton)
            => this.SetToChecked(radioButton, ValueChangeSource.CodeBehind);

        public void UncheckAllRadioButtons()
        {
            foreach (var radioButton in this._radioButtons)
            {
                radioButton.Checked = false;
            }
        }

        private void RadioButtonOnClickEvent(object? sender, EventArgs e)
        {
            // Mono's RadioButton toggles Checked before it raises Click even with AutoCheck off
            // (.NET leaves it alone); the toggle is undone so the change goes through SetToChecked.
            if (RunningOnMono && sender is RadioButton clickedRadioButton)
                clickedRadioButton.Checked = !clickedRadioButton.Checked;

            // A sender that is not a RadioButton reaches SetToChecked as null and meets its
            // ThrowIfNull check.
            this.SetToChecked(sender as RadioButton, ValueChangeSource.UserInterface);
        }

        private bool SetToChecked(RadioButton? radioButton, ValueChangeSource changeSource)
        {
            radioButton.ThrowIfNull(nameof(radioButton));

            // Becomes the return value; it is set to true only in the successful branch of the
            // finally block below.
            var radioButtonOldValue = false;

            if (this._radioButtons.Contains(radioButton))
            {
                // Clicking or setting the already checked button changes nothing and raises no
                // events.
                if (!radioButton.Checked)
                {
                    var radioButtonChangeSuccessful = false;
                    // Read before the flag is set, so the getter still scans the Checked flags.
                    var oldCheckedRadioButton = this.CurrentlyCheckedRadioButton;

                    this._checkChangeBeingProcessed = true;
                    this._checkChangeOldCheckedRadioButton = oldCheckedRadioButton;

                    try
                    {
                        // The flags switch before the Changing event fires. Handlers therefore see
                        // the new button's Checked as true while CurrentlyCheckedRadioButton still
                        // gives the old one.
                        this.UncheckAnyCheckedRadioButtonsOtherThan(radioButton);

                        radioButton.Checked = true;

                        if (this._CheckedRadioButtonChanging is not null)
                        {
                            var oldValue = this.GetAssociatedValue(oldCheckedRadioButton);
                            var newValue = this.GetAssociatedValue(radioButton);
                            var oldRadioButtonAndValue = new RadioButtonAndValue<T?>(oldCheckedRadioButton, oldValue);
                            var newRadioButtonAndValue = new RadioButtonAndValue<T?>(radioButton, newValue);
                            var eventArgs = new ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<T?>>(oldRadioButtonAndValue, newRadioButtonAndValue, changeSource);

                            try
                            {
                                // Reset in finally, so a handler that throws does not leave the
                                // setters locked.
                                this._checkedRadioButtonChangingEventFired = true;
                                this._CheckedRadioButtonChanging.Invoke(this, eventArgs);
                            }
                            finally
                            {
                                this._checkedRadioButtonChangingEventFired = false;
                            }

                            // All handlers share one args object, so the ChangeCancelled value
                            // left after every handler has run decides the outcome.
                            radioButtonChangeSuccessful = !eventArgs.ChangeCancelled;
                        }
                        else // No handlers for the ...Changing event:
                            radioButtonChangeSuccessful = true;
                    }
                    finally
                    {
                        // Also runs when a Changing handler throws. The success flag is then still
                        // false, so the old selection is restored and the exception propagates.
                        if (radioButtonChangeSuccessful)
                        {
                            radioButtonOldValue = true;

                            // Cleared before Changed fires, so its handlers read the new button
                            // from CurrentlyCheckedRadioButton and may set the properties again.
                            this._checkChangeBeingProcessed = false;
                            this._checkChangeOldCheckedRadioButton = null;

                            if (this._CheckedRadioButtonChanged is not null)
                            {
                                var oldValue = this.GetAssociatedValue(oldCheckedRadioButton);
                                var newValue = this.GetAssociatedValue(radioButton);
                                var oldRadioButtonAndValue = new RadioButtonAndValue<T?>(oldCheckedRadioButton, oldValue);
                                var newRadioButtonAndValue = new RadioButtonAndValue<T?>(radioButton, newValue);
                                var eventArgs = new ExtendedValueChangedEventArgs<RadioButtonAndValue<T?>>(oldRadioButtonAndValue, newRadioButtonAndValue, changeSource);

                                this._CheckedRadioButtonChanged.Invoke(this, eventArgs);
                            }
                        }
                        else // Change unsuccessful:
                        {
                            // Rollback example: A was checked and B clicked, then cancelled, so B
                            // is unchecked and A is rechecked. With no previous selection, every
                            // button ends unchecked.
                            if (oldCheckedRadioButton is not null)
                            {
                                this.UncheckAnyCheckedRadioButtonsOtherThan(oldCheckedRadioButton);
                                oldCheckedRadioButton.Checked = true;
                            }
                            else
                                this.UncheckAllRadioButtons();

                            this._checkChangeBeingProcessed = false;
                            this._checkChangeOldCheckedRadioButton = null;
                        }
                    }
                }
            }

            return radioButtonOldValue;
        }

        /// <summary>
        /// The flag is true only while Changing handlers run, so this throws only inside them.
        /// </summary>
        private void ThrowExceptionIfCheckChangeBeingCalculated()
        {
            if (this._checkedRadioButtonChangingEventFired)
                throw new RadioButtonGroupManagerException("Changing the currently checked radio button within an CheckedRadioButtonChanging event handler is not permitted.");
        }

        /// <summary>
        /// A null argument unchecks every button, since no list entry equals null.
        /// </summary>
        private void UncheckAnyCheckedRadioButtonsOtherThan(RadioButton? radioButton)
        {
            foreach (var rb in this._radioButtons)
            {
                if (rb != radioButton)
                    rb.Checked = false;
            }
        }
    }
}
