/*
 * Checks the events RadioButtonGroupManager raises when its selection moves between two buttons
 * mapped to the values 1 and 2. A click passes through CheckedRadioButtonChanging first, where a
 * handler may cancel, and only then through CheckedRadioButtonChanged. Each event reports the
 * source of the change and the old and new button-and-value pairs. The constructor records every
 * Changed event, and each test adds its own Changing handler, because recording, cancelling or
 * re-entering from that handler is what each test examines. The first button is the selection at
 * the start, as the assertions on OldValue and Checked show.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuavoRix.EventTypes;
using QuavoRix.Windows.Forms.RadioButtonHandling;
using Xunit;

namespace QuavoRix.Windows.Forms.Tests
{
    /// <summary>
    /// A group of two radio buttons on a shown form (a display is needed: run under xvfb-run), as
    /// 016's TachSelector uses the manager for its RPM source buttons.
    /// </summary>
    public sealed class RadioButtonGroupManagerTests : IDisposable
    {
        private readonly Form _form = new Form();
        private readonly RadioButton _first = new RadioButton { Text = "first", Top = 10 };
        private readonly RadioButton _second = new RadioButton { Text = "second", Top = 40 };
        private readonly RadioButtonGroupManager<int> _manager = new RadioButtonGroupManager<int>();
        private readonly List<ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<int?>>> _changing = new List<ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<int?>>>();
        private readonly List<ExtendedValueChangedEventArgs<RadioButtonAndValue<int?>>> _changed = new List<ExtendedValueChangedEventArgs<RadioButtonAndValue<int?>>>();

        public RadioButtonGroupManagerTests()
        {
            _form.Controls.Add(_first);
            _form.Controls.Add(_second);
            _manager.AddRadioButton(_first, 1);
            _manager.AddRadioButton(_second, 2);
            _manager.CheckedRadioButtonChanged += (sender, e) => _changed.Add(e);
            // The form is shown so the buttons can be clicked with PerformClick, which does
            // nothing on a control that cannot be selected.
            _form.Show();
        }

        /// <summary>
        /// Disposing the form also disposes the two buttons it contains.
        /// </summary>
        public void Dispose() => _form.Dispose();

        [Fact]
        public void AClickRaisesChangingAsAUserChangeAndThenChanged()
        {
            _manager.CheckedRadioButtonChanging += (sender, e) => _changing.Add(e);

            _second.PerformClick();

            var changing = Assert.Single(_changing);
            // TachSelector vetoes only user changes, testing for UserControlUi.
            Assert.Equal(ValueChangeSource.UserControlUi, changing.ValueChangeSource);
            // The pairs carry the values given to AddRadioButton, so the first button reads 1 and
            // the second reads 2.
            Assert.Equal(1, changing.OldValue.Value);
            Assert.Equal(2, changing.NewValue.Value);
            var changed = Assert.Single(_changed);
            Assert.Same(_first, changed.OldValue.RadioButton);
            Assert.Same(_second, changed.NewValue.RadioButton);
            Assert.Equal(2, _manager.CurrentValue);
            Assert.False(_first.Checked);
        }

        [Fact]
        public void AChangingHandlerThatCancelsKeepsTheOldSelectionAndRaisesNoChanged()
        {
            // Cancelling in Changing must leave the first button checked and CurrentValue at 1.
            _manager.CheckedRadioButtonChanging += (sender, e) => e.CancelChange();

            _second.PerformClick();

            Assert.Empty(_changed);
            Assert.True(_first.Checked);
            Assert.False(_second.Checked);
            Assert.Equal(1, _manager.CurrentValue);
        }

        [Fact]
        public void ASelectionSetInCodeIsReportedAsCodeBehind()
        {
            _manager.CheckedRadioButtonChanging += (sender, e) => _changing.Add(e);

            // Setting CurrentValue checks the matching button and raises Changing with CodeBehind
            // rather than UserControlUi.
            _manager.CurrentValue = 2;

            Assert.Equal(ValueChangeSource.CodeBehind, Assert.Single(_changing).ValueChangeSource);
            Assert.True(_second.Checked);
        }

        [Fact]
        public void SettingTheSelectionFromAChangingHandlerThrows()
        {
            // Setting CurrentValue while a change is still in Changing is refused with
            // RadioButtonGroupManagerException, which surfaces out of PerformClick.
            _manager.CheckedRadioButtonChanging += (sender, e) => _manager.CurrentValue = 1;

            Assert.Throws<RadioButtonGroupManagerException>(() => _second.PerformClick());
            // The change that was being made is rolled back.
            Assert.True(_first.Checked);
            Assert.Empty(_changed);
        }
    }
}
