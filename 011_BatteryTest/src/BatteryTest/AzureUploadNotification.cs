/*
 * Carries one progress message for an upload, tagged with the uploader's id and the local creation
 * time that the feedback form sorts by; Send does nothing when no form is attached.
 */
using System;

namespace BatteryTest
{
    public class AzureUploadNotification
    {
        public AzureUploadNotification(int uniqueId, string message)
        {
            TimeCreated = DateTime.Now;
            UniqueId = uniqueId;
            Message = message;
        }

        public int UniqueId { get; private set; }
        public String Message { get; private set; }
        public DateTime TimeCreated { get; private set; }

        public void Send(AzureUploadFeedbackForm feedbackForm)
        {
            if (feedbackForm != null)
                feedbackForm.ReceiveUploadNotification(this);
        }
    }
}
