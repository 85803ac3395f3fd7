using System.Windows.Forms;
using MelnoZa.Common.Properties;
// ReSharper disable UnusedParameter.Local

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// InputBox object returned the value entered in the TextBox object
    /// and the return code from the button selected from the dialog box. Use to ensure that
    /// the user enters a password
    /// </summary>
    public class PasswordInputBox
    {
        /// <summary>
        /// All state is static: one form and one shared Result. Each Show rebuilds the controls and
        /// overwrites Result, so a result returned earlier changes on the next call.
        /// </summary>
        private static readonly string DefaultResponse = "";
        private static string _title = string.Empty;
        private static string _prompt = string.Empty;
        private static readonly InputBoxResult Result = new InputBoxResult();
        public delegate bool PasswordValidDelegate(string text);

        private static Form dialogForm;
        private static Label labelPrompt;
        private static Button buttonOk;
        private static Button buttonCancel;
        private static TextBox textBoxInput;

        private static PasswordValidDelegate checkPassword;

        #region Controls

        /// <summary>
        /// Builds a fresh form on every Show, because OnClick and OnClickCancel dispose the
        /// previous one.
        /// </summary>
        private static void InitializeComponent()
        {
            dialogForm = new Form();
            labelPrompt = new Label();
            buttonOk = new Button();
            buttonCancel = new Button();
            textBoxInput = new TextBox();
            dialogForm.SuspendLayout();
            // 
            // lblPrompt
            // 
            labelPrompt.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right;
            labelPrompt.BackColor = System.Drawing.SystemColors.Control;
            labelPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, 0);
            labelPrompt.Location = new System.Drawing.Point(12, 9);
            labelPrompt.Name = "lblPrompt";
            labelPrompt.Size = new System.Drawing.Size(302, 82);
            labelPrompt.TabIndex = 3;
            // 
            // btnOK
            // 
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.FlatStyle = FlatStyle.Popup;
            buttonOk.Location = new System.Drawing.Point(326, 8);
            buttonOk.Name = "btnOK";
            buttonOk.Size = new System.Drawing.Size(64, 24);
            buttonOk.TabIndex = 1;
            buttonOk.Text = Resources.Caption_Ok;
            buttonOk.Click += OnClick;
            // 
            // btnCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.FlatStyle = FlatStyle.Popup;
            buttonCancel.Location = new System.Drawing.Point(326, 40);
            buttonCancel.Name = "btnCancel";
            buttonCancel.Size = new System.Drawing.Size(64, 24);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = Resources.Caption_Cancel;
            buttonCancel.Click += OnClickCancel;
            // 
            // txtInput
            // 
            textBoxInput.Location = new System.Drawing.Point(8, 100);
            textBoxInput.Name = "txtInput";
            textBoxInput.Size = new System.Drawing.Size(379, 20);
            textBoxInput.TabIndex = 0;
            textBoxInput.Text = "";
            textBoxInput.TextChanged += OnTextChanged;
            textBoxInput.KeyPress += OnKeydown;
            // 
            // InputBoxDialog
            // 
            dialogForm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            dialogForm.ClientSize = new System.Drawing.Size(398, 128);
            dialogForm.Controls.Add(textBoxInput);
            dialogForm.Controls.Add(buttonCancel);
            dialogForm.Controls.Add(buttonOk);
            dialogForm.Controls.Add(labelPrompt);
            dialogForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialogForm.MaximizeBox = false;
            dialogForm.MinimizeBox = false;
            dialogForm.Name = "frmInputDialog";
            dialogForm.ResumeLayout(false);
        }

        /// <summary>
        /// Enter presses OK. PerformClick does nothing while OK is disabled, so the password check
        /// gates Enter as well.
        /// </summary>
        private static void OnKeydown(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                buttonOk.PerformClick();
        }

        /// <summary>
        /// Re-runs the password check on every edit.
        /// </summary>
        private static void OnTextChanged(object sender, System.EventArgs e)
        {
            UpdateState();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to get a string value from a labelled TextBox object
        /// in a windows dialog box
        /// </summary>
        /// <param name="owner">IWin32Window parent object that owns the window. Specify 'this'</param>
        /// <param name="prompt">String value to display as a prompt on the TextBox</param>
        /// <param name="title">String value for the window Title</param>
        /// <returns>Object of type InputBoxResult, containing the string value entered, 
        /// and a return code indicating the button used, or closed indicator</returns>
        public static InputBoxResult Show(IWin32Window owner, string prompt, string title)
        {
            return Show(owner, prompt, title, null);
        }

        /// <summary>
        /// Method to get a string value from a labelled TextBox object
        /// in a windows dialog box
        /// </summary>
        /// <param name="owner">IWin32Window parent object that owns the window. Specify 'this'</param>
        /// <param name="prompt">String value prompt for input</param>
        /// <param name="title">String value for thw window title</param>
        /// <param name="checkPassword"> Function to validate password entered</param>
        /// <returns>Object of type InputBoxResult, containing the string value entered, 
        /// and a return code indicating the button used, or closed indicator</returns>
        public static InputBoxResult Show(IWin32Window owner, string prompt, string title, PasswordValidDelegate checkPassword)
        {
            // Title, Prompt and checkPassword must be set before DisplayDialog, which reads them
            // and runs the first UpdateState.
            InitializeComponent();
            Title = title;
            Prompt = prompt;
            PasswordInputBox.checkPassword = checkPassword;
            DisplayDialog();
            // Blocks until the dialog closes. Closing it with the window button leaves ReturnCode
            // as Ignore and Text empty.
            dialogForm.ShowDialog(owner);
            return InputOutcome;
        }

        #endregion

        #region Static properties
        private static string Title
        {
            set { _title = value; }
        }
        private static string Prompt
        {
            set { _prompt = value; }
        }
        private static InputBoxResult InputOutcome => Result;
        #endregion

        #region Private Methods
        private static void DisplayDialog()
        {
            // Ignore marks a close without either button.
            InputOutcome.ReturnCode = DialogResult.Ignore;
            InputOutcome.Text = "";
            textBoxInput.Text = DefaultResponse;
            labelPrompt.Text = _prompt;
            dialogForm.Text = _title;
            dialogForm.StartPosition = FormStartPosition.CenterScreen;

            // Adjust dialog in case a multi line prompt was used
            string input = labelPrompt.Text;
            int lineCount = 0;
            int startIndex = 0;
            // Counts "\n" characters. Zero or one newline both count as one line. Each line moves
            // the textbox down 4 px and makes the dialog 4 px taller, so two newlines add 8 px.
            while (input.IndexOf("\n", startIndex) > -1)
            {
                startIndex = (input.IndexOf("\n", startIndex) + 1);
                lineCount += 1;
            }
            if (lineCount == 0) lineCount = 1;
            System.Drawing.Point textboxLow = textBoxInput.Location;
            textboxLow.Y += (lineCount * 4);
            textBoxInput.Location = textboxLow;
            System.Drawing.Size dialogLength = dialogForm.Size;
            dialogLength.Height += (lineCount * 4);
            dialogForm.Size = dialogLength;

            textBoxInput.SelectionStart = 0;
            textBoxInput.SelectionLength = textBoxInput.Text.Length;
            textBoxInput.Focus(); // set focus on textbox so cursor initializes there
            UpdateState();
        }

        private static void UpdateState()
        {
            // With no check, any text, including empty, enables OK.
            buttonOk.Enabled = checkPassword == null || checkPassword(textBoxInput.Text);            
        }

        private static void OnClick(object sender, System.EventArgs e)
        {
            InputOutcome.ReturnCode = DialogResult.OK;
            InputOutcome.Text = textBoxInput.Text;
            // Disposing closes the form, which ends ShowDialog.
            dialogForm.Dispose();
        }
        private static void OnClickCancel(object sender, System.EventArgs e)
        {
            InputOutcome.ReturnCode = DialogResult.Cancel;
            InputOutcome.Text = string.Empty;
            dialogForm.Dispose();
        }
        #endregion
    }
}
