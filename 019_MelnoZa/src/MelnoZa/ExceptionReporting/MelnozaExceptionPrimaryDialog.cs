/*
 * Shows the crash dialog and turns the user's choice into report output. The form fills its
 * resource texts with the app name and routes control events to a view model. It closes itself
 * when the view model raises Close. Each view-model action first appends the user's email and
 * comment to the reporter's readme, then calls RunBase to build OutputFile. It then uploads that
 * output, saves it where the user chooses, or attaches it to a support email. The only state the
 * form keeps is the restart check box, which the reporter reads after the dialog closes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using Velbebex.Common.Properties;
using Velbebex.ErrorReporting;
using Velbebex.ErrorReporting.ExternalExceptionReporter;
using NorleFen.UI;
using Velbebex.WebServices;
using Application = System.Windows.Forms.Application;

namespace MelnoZa.ExceptionReporting
{
    public sealed partial class MelnozaExceptionPrimaryDialog : Form
    {
        // ReSharper disable ImplicitlyCapturedClosure
        private readonly MelnozaExceptionReporter ExceptionReporter;

        public MelnozaExceptionPrimaryDialog(
            MelnozaExceptionReporter reporter,
            string appName, string userAgent)
        {
            ExceptionReporter = reporter;
            // InitializeComponent must run first, because it applies the resource texts that the
            // string.Format calls below use as templates.
            this.InitializeComponent();
            MelnozaExceptionPrimaryDialogViewModel viewModel =
                new(reporter, appName, userAgent);

            // If the icon lookup throws, the stock error icon is used instead, so the dialog still
            // opens.
            try
            {
                this.Icon = AppResources.GetIcon("ApplicationIcon");
            }
            catch
            {
                this.Icon = SystemIcons.Error;
            }

            this.iconPictureBox.Image = this.Icon.ToBitmap();
            this.Text = appName;
            this._topErrorTextLabel.Text = string.Format(this._topErrorTextLabel.Text, appName);
            _restartCheckBox.Text = string.Format(_restartCheckBox.Text, appName);
            _sendErrorReportLabel.Text = string.Format(_sendErrorReportLabel.Text, appName,
                                                        Velbebex.ErrorReporting.Properties.Resources.
                                                            ExceptionPrimaryDialog_click_here);
            // The link covers click_here counted back from the end, with one trailing character
            // left outside. For example, a 40-character text and a 10-character click_here give a
            // LinkArea starting at 29 that spans characters 29 to 38.
            _sendErrorReportLabel.LinkArea = new LinkArea(_sendErrorReportLabel.Text.Length - Velbebex.ErrorReporting.Properties.Resources.ExceptionPrimaryDialog_click_here.Length - 1, Velbebex.ErrorReporting.Properties.Resources.
                               ExceptionPrimaryDialog_click_here.Length);

            string emailAddress = Velbebex.Common.Properties.Resources.Support_Email_Address;
            _supportLinkLabel.Text = string.Format(_supportLinkLabel.Text, emailAddress);
            // The same rule applies to the support address: it must sit just before the final
            // character of the formatted text.
            _supportLinkLabel.LinkArea = new LinkArea(_supportLinkLabel.Text.Length - emailAddress.Length - 1,
            emailAddress.Length);

            // Escape closes the form whichever control has focus, because the designer sets
            // KeyPreview.
            this.KeyDown += this.OnKeyDownClose;

            this._saveToFileButton.Click += viewModel.SaveToFileButtonClick;
            this._sendReportButton.Click += viewModel.SendReportButtonClick;
            this._supportLinkLabel.LinkClicked += viewModel.SupportLinkLabelClicked;
            // The view model receives text only through these handlers and never touches the
            // controls.
            this._emailAddressTextBox.TextChanged +=
                (a, b) => viewModel.EmailAddressText = this._emailAddressTextBox.Text;
            this._additionalInfoTextBox.TextChanged +=
                (a, b) => viewModel.AdditionalInfoText = this._additionalInfoTextBox.Text;

            // Form.Close is bound to the view model's event, so actions that complete close the
            // dialog.
            viewModel.Close += Close;
            // ReSharper restore ImplicitlyCapturedClosure
        }

        /// <summary>
        /// The reporter reads this after ShowDialog returns, and the designer checks the box by
        /// default.
        /// </summary>
        public bool RestartRequired
        {
            get { return this._restartCheckBox.Checked; }
        }

        /// <summary>
        /// Shows the reporter's Files in a modal dialog; nothing is built or sent.
        /// </summary>
        private void OnViewReportContentsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // ReSharper disable ObjectCreationAsStatement
            new ReportContentsDialog(this.ExceptionReporter.Files).ShowDialog();
            // ReSharper restore ObjectCreationAsStatement
        }

        private void OnKeyDownClose(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }
    }

    public class MelnozaExceptionPrimaryDialogViewModel
    {
        // ReSharper disable InconsistentNaming
        const string CrashReport_Url = "https://crashreport.example";
        const string CrashReport_Path = "/api/upload";

        private readonly MelnozaExceptionReporter Reporter;
        // ReSharper restore InconsistentNaming
        private readonly string _appName;
        private readonly string _userAgent;
        /// <summary>
        /// Keeps SaveReadmeFile to one write per view model, even if the user tries several
        /// actions.
        /// </summary>
        private bool _filesSaved = false;
        private Action _close;
        /// <summary>
        /// Subscribers are stored in _close, which actions invoke with a null check, so with no
        /// subscriber nothing closes.
        /// </summary>
        public event Action Close
        {
            add { this._close += value; }
            remove { this._close -= value; }
        }

        public MelnozaExceptionPrimaryDialogViewModel(
            MelnozaExceptionReporter reporter, string appName, string userAgent)
        {
            this.Reporter = reporter;
            this._appName = appName;
            this._userAgent = userAgent;
        }

        private string _emailAddress;
        public string EmailAddressText
        {
            get { return this._emailAddress; }
            set { this._emailAddress = value; }
        }

        private string _additionalInformation;
        public string AdditionalInfoText
        {
            get { return this._additionalInformation; }
            set { this._additionalInformation = value; }
        }

        /// <summary>
        /// Runs when the support link label is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SupportLinkLabelClicked(object sender, EventArgs e)
        {
            string fileName = string.Empty;
            // Any exception while building, writing or opening the mail client leads to the mailto
            // fallback, which carries no attachment and asks the user to attach the report.
            try
            {
                this.SaveReadmeFile();
                // run base version of report builder (local, no upload)
                this.Reporter.RunBase();
                // The file goes under an app-named folder in the temp path, with a dated name that
                // does not yet exist there.
                fileName = GetUniqueFileName(Path.Combine(ApplicationPaths.GetTempPath(), _appName), "Report", ".zip");
                File.WriteAllBytes(fileName, this.Reporter.OutputFile.ToArray());

                // create the email client (or attempt to)
                MAPI mAPI = new MAPI();

                mAPI.AddRecipientTo(Velbebex.Common.Properties.Resources.Support_Email_Address);

                // attach the zip file of logs and traces
                mAPI.AddAttachment(fileName);

                mAPI.SendMailPopup(this._appName + " Crash", "Error Report Attached");
            }
            catch (Exception)
            {
                Process.Start(string.Format("mailto:{0}?subject={1}&body={2}",
                    Velbebex.Common.Properties.Resources.Support_Email_Address, _appName + " Crash",
                    "Ensure the error report file is attached"));
            }
        }

        public void SendReportButtonClick(object sender, EventArgs e)
        {
            // These run before the try, so their exceptions reach the caller instead of being
            // swallowed.
            this.SaveReadmeFile();
            this.Reporter.RunBase();
            try
            {
                // Disposing this reader also disposes OutputFile, so the stream cannot be reused
                // after a send.
                using (BinaryReader read = new BinaryReader(this.Reporter.OutputFile))
                {
                    using (System.Net.WebClient agent = new System.Net.WebClient())
                    {
                        agent.Headers.Add("user-agent", _userAgent);

                        // Rewinds so that ReadBytes starts at the first byte, whatever position
                        // the stream was left at.
                        this.Reporter.OutputFile.Seek(0, SeekOrigin.Begin);
                        // CrashReport_Path starts with a slash, so it replaces any path on the
                        // base address.
                        Uri uploadUrl = new Uri(
                            new Uri(CrashReport_Url), CrashReport_Path);
                        byte[] result = agent.UploadData(
                            uploadUrl, read.ReadBytes((int)this.Reporter.OutputFile.Length));
                        // The response must parse as a boolean. Anything else throws into the
                        // empty catch, just like a network failure, and the dialog closes in both
                        // cases.
                        bool.Parse(agent.Encoding.GetString(result));
                    }
                }
            }
            catch (Exception)
            {
            }

            this._close?.Invoke();
        }

        public void SaveToFileButtonClick(object sender, EventArgs e)
        {
            this.SaveReadmeFile();
            this.Reporter.RunBase();
            // The desktop only seeds the suggested name and initial directory; the user's choice
            // decides where the file goes.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Path.ChangeExtension accepts the extension with or without a leading dot, so zip and
            // .zip give the same name.
            fileName = GetUniqueFileName(fileName, "Report", "zip");

            ISaveFileDialog saveFileDialog = SimpleIoC.Current.Resolve<IViewLocator>().GetSaveFileDialog();

            saveFileDialog.Filter = Velbebex.Common.Properties.Resources.FileFilter_Zip + " (*.zip)|*.zip";
            DirectoryInfo directory = new FileInfo(fileName).Directory;
            if (directory != null)
            {
                saveFileDialog.InitialDirectory = directory.FullName;
            }

            saveFileDialog.FileName = Path.GetFileName(fileName);
            // Only OK writes and closes. Cancelling leaves the dialog open, with the readme
            // already written.
            if (saveFileDialog.ShowDialog(sender) == DialogResults.OK)
            {
                File.WriteAllBytes(saveFileDialog.FileName, Reporter.OutputFile.ToArray());
                this._close?.Invoke();
            }
        }

        /// <summary>
        /// Tries the plain dated name first, then appends 1, 2 and so on until a name does not
        /// exist. Any exception returns null.
        /// </summary>
        private static string GetUniqueFileName(string path, string baseName, string extension)
        {
            try
            {
                // We want to refrain from overwriting users' desktops 
                string fullpath = GetFileName(path, baseName, 0, extension);
                if (File.Exists(fullpath))
                {
                    for (int i = 1; ; i++)
                    {
                        fullpath = GetFileName(path, baseName, i, extension);
                        if (!File.Exists(fullpath))
                            break;
                    }
                }
                return fullpath;
            }
            catch
            {
                return null;
            }
        }

        private static string GetFileName(string folder, string baseName, int count, string extension)
        {
            DateTime now = DateTime.Now;
            // For month 3, day 5 and count 2, the name is Report_YYYY_03_05 (2); with count 0 the
            // parenthesised suffix is left off.
            string filename = (count > 0) ?
                string.Format("{0}_{1}_{2:00}_{3:00} ({4})", baseName, now.Year, now.Month, now.Day, count) :
                string.Format("{0}_{1}_{2:00}_{3:00}", baseName, now.Year, now.Month, now.Day);
            return Path.Combine(folder, Path.ChangeExtension(filename, extension));
        }

        private void SaveReadmeFile()
        {
            if (this._filesSaved)
                return;

            // Empty fields become Unknown and None, so the readme always holds both sections.
            string email = string.IsNullOrEmpty(EmailAddressText) ? "Unknown" : EmailAddressText;

            this.Reporter.ReadmeFile.WriteLine("---------- Email Address ----------");
            this.Reporter.ReadmeFile.WriteLine(email);
            this.Reporter.ReadmeFile.WriteLine();

            string additionalInfo = string.IsNullOrEmpty(AdditionalInfoText) ? "None" : AdditionalInfoText;

            this.Reporter.ReadmeFile.WriteLine("---------- User Comment ----------");
            this.Reporter.ReadmeFile.WriteLine(additionalInfo);
            this.Reporter.ReadmeFile.WriteLine();
            this.Reporter.ReadmeFile.WriteLine("----------------------------------");
            this._filesSaved = true;
        }
    }
}
