using System;
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// The Combobox based on WinForms control that also allows user to get 
    /// the information about the previously selected index.
    /// </summary>
    public class AdvancedComboBox : ComboBox
    {
        /// <summary>
        /// Shadow of the last seen index, needed because SelectedIndex already holds the new value
        /// when the change event fires.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// -1 until a second selection change has occurred.
        /// </summary>
        private int _PreviouslySelectedIndex = -1;

        /// <summary>
        /// Gets the previously selected index.
        /// </summary>
        public int PreviouslySelectedIndex
        {
            get { return _PreviouslySelectedIndex; }
            private set { _PreviouslySelectedIndex = value; }
        }

        /// <summary>
        /// Overriden <see cref="System.Windows.Forms.ComboBox.OnSelectedIndexChanged"/> method to get the information
        /// about the previously selected index.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // The previous index is recorded before base raises SelectedIndexChanged, so handlers
            // already see the up-to-date value.
            this.PreviouslySelectedIndex = _selectedIndex;
            _selectedIndex = this.SelectedIndex;
            base.OnSelectedIndexChanged(e);
        }
    }
}
