/*
 * Shows upload progress messages in a read-only text box, grouped per upload, and exposes the
 * shared upload size-limit switch as a checkbox. Notifications may arrive from worker threads;
 * they are marshalled to the UI thread, stored in a list, and the whole text is rebuilt from that
 * list each time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Velbebex.Common.Controls.Skinned;

namespace BatteryTest
{
    /// <summary>
    /// Not overly thread safe!
    /// </summary>
    public partial class AzureUploadFeedbackForm : Form
    {
        private readonly List<AzureUploadNotification> _Notifications = new List<AzureUploadNotification>();
        private System.Windows.Forms.TextBox textBox;
        private Velbebex.Common.Controls.Skinned.CheckBox enforceSizeLimitCheckBox;
        private Velbebex.Common.Controls.Skinned.Button ClearButton;
        public AzureUploadFeedbackForm()
        {
            InitializeComponent();
            // Starts the checkbox from the static flag, so the form shows the current setting
            // rather than the designer default.
            enforceSizeLimitCheckBox.Checked = BatteryDataUploader.EnforceSizeLimit;
        }

        public void ReceiveUploadNotification(AzureUploadNotification notification)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                // Invoke blocks the calling upload thread until the UI thread has added and
                // displayed the notification.
                Invoke(new MethodInvoker(() => ReceiveUploadNotification(notification)));
                return;
            }
            // Anything that still needs marshalling here is dropped instead of touching the list
            // from the wrong thread.
            if (InvokeRequired)
                return;
            _Notifications.Add(notification);
            UpdateUi();
        }

        public void UpdateUi()
        {
            var b = new StringBuilder();
            using (var writer = new StringWriter(b))
            {
                // GroupBy keeps the order in which each id first appears, so uploads are listed by
                // their earliest message, each followed by two blank lines.
                foreach (var notificationGrouping in _Notifications.OrderBy(n => n.TimeCreated).GroupBy(n => n.UniqueId))
                {
                    foreach (var notification in notificationGrouping)
                    {
                        writer.WriteLine(notification.Message);
                    }
                    writer.WriteLine();
                    writer.WriteLine();
                }
            }
            textBox.Text = b.ToString();
        }

        private void enforceSizeLimitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            BatteryDataUploader.EnforceSizeLimit = enforceSizeLimitCheckBox.Checked;
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            _Notifications.Clear();
            UpdateUi();
        }
    }
}
