/*
 * Pairs a display string with a vibration for the source combo box. The combo box's DisplayMember
 * and ValueMember name these two properties, and a null Vibration stands for the fixed frequency
 * entry.
 */
#region Using Directives

using System;
using NoiseVibrationHarshness.Vibrations;

#endregion // Using Directives

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    public class VibrationComboBoxItem
    {
        #region Initialize by constructor

        public VibrationComboBoxItem(string displayText, Vibration vibration)
        {
            this.DisplayText = displayText;
            this.Vibration = vibration;
        }

        #endregion // Initialize by construction

        #region Fields

        private String _displayText;
        private Vibration _vibration;

        #endregion // Fields

        #region Properties

        public string DisplayText
        {
            get => this._displayText;
            set => this._displayText = value;
        }

        /// <summary>
        /// Returned as SelectedValue by the combo box, and compared with == when the selection is
        /// restored.
        /// </summary>
        public Vibration Vibration
        {
            get => this._vibration;
            set => this._vibration = value;
        }

        #endregion // Properties
    }
}
