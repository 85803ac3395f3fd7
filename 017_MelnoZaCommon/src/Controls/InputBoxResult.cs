using System;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Return class used by various methods in the InputBox object
    /// </summary>
    public class InputBoxResult
    {
        /// <summary>
        /// Stays None until a dialog fills it in; PasswordInputBox resets it to Ignore before each
        /// showing.
        /// </summary>
        private DialogResult returnCode = System.Windows.Forms.DialogResult.None;
        private string text;
        /// <summary>
        /// Gets or sets Return code indicator
        /// </summary>
        public System.Windows.Forms.DialogResult ReturnCode
        {
            get { return returnCode; }
            set { returnCode = value; }
        }
        /// <summary>
        /// Gets or sets Text entered or displayed
        /// </summary>
        public String Text
        {
            // Empty after Cancel or after closing without a button.
            get { return text; }
            set { text = value; }
        }
    }
}
