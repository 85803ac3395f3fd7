/*
 * A text box that parses tyre size text into a Tire and keeps the two in step. Entering the box
 * parses the current text unconditionally. Key-up and validation first check the text with
 * Tire.Validate and set IsValid, which shows or clears an error on the attached ErrorProvider;
 * they reparse only when the text differs from what was last parsed. Assigning Tyre rewrites Text
 * from the tyre, and replacing the correction-factor lookup rebuilds the tyre from the current
 * text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    public class TyreSelectionTextBox : TextBox
    {
        public TyreSelectionTextBox()
        {
            Text = _tyreDefaultValue;
        }

        #region - Events -

        public event EventHandler IsValidChanged;

        public event EventHandler TyreChanged;

        public event EventHandler TyreCorrectionFactorsLookupChanged;

        #endregion

        #region - Properties -

        [Bindable(true)]
        public TireCorrectionFactorsLookup TyreCorrectionFactorsLookup
        {
            get { return _correctionFactorsLookup; }
            set
            {
                // A new lookup raises its event before the tyre is rebuilt, and a null lookup
                // makes the tyre null, which empties the text.
                if (_correctionFactorsLookup != value)
                {
                    _correctionFactorsLookup = value;
                    TyreCorrectionFactorsLookupChanged?.Invoke(this, EventArgs.Empty);

                    Tyre = TryCreateTyre();
                }
            }
        }

        public ErrorProvider ErrorProvider
        {
            get { return errorProvider; }
            set { errorProvider = value; }
        }

        [Bindable(true)]
        public Tire Tyre
        {
            get { return tyreValue; }

            set
            {
                if (tyreValue != value)
                {
                    tyreValue = value;

                    //  Ensure that the Text value is consistent with the Tyre property.
                    if (value != null)
                    {
                        string text = value.ToString();
                        // Comparing first skips the Text assignment when the tyre's string form
                        // already matches.
                        if (Text != text)
                            Text = text;
                    }
                    else
                    {
                        Text = string.Empty;
                    }

                    TyreChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [Bindable(true)]
        public bool IsValid
        {
            get { return isValidValue; }
            private set
            {
                if (isValidValue != value)
                {
                    isValidValue = value;
                    IsValidChanged?.Invoke(this, EventArgs.Empty);
                    // Shows the resource error message when invalid and clears it with an empty
                    // string when valid; nothing is shown if no ErrorProvider is assigned.
                    ErrorProvider?.SetError(this, !value ? Resources.TyreValidationError : string.Empty);
                }
            }
        }

        #region - Overrides -

        #region - Event Handling -

        /// <inheritdoc />
        protected override void OnEnter(EventArgs e)
        {
            // Parses on focus even when the text is unchanged or invalid, and this also records
            // the text as the last parsed snapshot.
            OnTextBoxChanged();

            base.OnEnter(e);
        }

        /// <inheritdoc />
        protected override void OnValidated(EventArgs e)
        {
            OnTextChanged();

            base.OnValidated(e);
        }

        /// <inheritdoc />
        protected override void OnKeyUp(KeyEventArgs e)
        {
            OnTextChanged();

            base.OnKeyUp(e);
        }

        #endregion  //  Event Handling

        #endregion  //  Overrides

        #endregion  //  Properties

        #region - Private -

        private const string _tyreDefaultValue = "225/40R18";
        private string _text;
        private Tire tyreValue;
        private ErrorProvider errorProvider;
        private TireCorrectionFactorsLookup _correctionFactorsLookup = new TireCorrectionFactorsLookup(1);
        private bool isValidValue = true;

        #region - Event Handling -

        /// <summary>
        /// Invalid text leaves the previous Tyre in place. Only valid text that differs from the
        /// last parsed snapshot builds a new one.
        /// </summary>
        private void OnTextChanged()
        {
            IsValid = Tire.Validate(Text);
            if (IsValid)
            {
                if (HasTextChanged())
                    OnTextBoxChanged();
            }
        }

        private void OnTextBoxChanged()
        {
            _text = Text;
            Tyre = TryCreateTyre();
        }

        #endregion

        private bool HasTextChanged()
        {
            return _text != Text;
        }

        /// <summary>
        /// The text is upper-cased before parsing, so an entry such as 225/40r18 is parsed as
        /// 225/40R18.
        /// </summary>
        private Tire TryCreateTyre()
        {
            if (_correctionFactorsLookup != null)
                return Tire.Create(Text.ToUpper(), _correctionFactorsLookup);

            return null;
        }

        #endregion
    }
}
