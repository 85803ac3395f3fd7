/*
 * Compresses battery test data with gzip and uploads it as a blob through an API proxy whose
 * address comes from the user preferences, reporting each step to an optional feedback form. An
 * instance carries the form, a notification id and the raw bytes. UploadData then compresses the
 * bytes, checks the size limit, derives the blob name from the serial and calls UploadBlob. Static
 * state is shared by every instance: a counter of running uploads, read through
 * IsUploadLimitReached, and the size-limit switch that the feedback form's checkbox toggles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.IO.Compression;
using Velbebex.Common;
using ICSharpCode.SharpZipLib.GZip;
using MelnoZa.Common;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using BatteryTest;


internal class BatteryDataUploader
{
    /// <summary>
    /// The id tags every notification this uploader sends, so the form can group one upload's
    /// messages together.
    /// </summary>
    public BatteryDataUploader(AzureUploadFeedbackForm uploadFeedbackForm, int uniqueId)
    {
        FeedbackForm = uploadFeedbackForm;
        NotificationId = uniqueId;
    }
    public const int MaxConcurrentUploads = 3;

    /// <summary>
    /// Only reports the limit; UploadBlob does not refuse work itself, so callers must check this
    /// before starting another upload.
    /// </summary>
    public static bool IsUploadLimitReached
    {
        get
        {
            return _numCurrentUploads >= MaxConcurrentUploads;
        }
    }

    /// <summary>
    /// Static, so toggling it affects every uploader, including ones already running that have not
    /// yet reached their size check.
    /// </summary>
    public static bool EnforceSizeLimit
    {
        get
        {
            return _enforceUploadSizeLimit;
        }
        set
        {
            _enforceUploadSizeLimit = value;
        }
    }

    private static bool _enforceUploadSizeLimit = true;

    public AzureUploadFeedbackForm FeedbackForm
    {
        get
        {
            return _uploadFeedbackForm;
        }
        private set
        {
            _uploadFeedbackForm = value;
        }
    }

    public int NotificationId
    {
        get
        {
            return _uniqueId;
        }
        private set
        {
            _uniqueId = value;
        }
    }

    public byte[] Data
    {
        get
        {
            return _bytes;
        }
        set
        {
            _bytes = value;
        }
    }

    public const string ContainerName = "batterytestfiles";
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes, compared against the compressed size, not the raw data.
    /// </summary>
    public const int MaxBlobBytes = 10 * 1024 * 1024;   // 10 MB

    private static int _numCurrentUploads;
    private static int _numCurrentUploadsFinished;
    private AzureUploadFeedbackForm _uploadFeedbackForm;
    private int _uniqueId;
    private byte[] _bytes;

    public static byte[] Compress(byte[] inputBytes)
    {
        // Compression runs at below-normal priority, and the previous priority is restored in
        // finally even when gzip throws.
        var previousThreadPriority = Thread.CurrentThread.Priority;
        try
        {
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            using (var inputStream = new MemoryStream(inputBytes, false))
            {
                inputStream.Position = 0;
                using (var outputStream = new MemoryStream())
                {
                    // Disposing the gzip stream before ToArray writes its final block and trailer;
                    // ToArray still works on a MemoryStream that has been closed.
                    using (var gzipStream = new GZipOutputStream(outputStream))
                    {
                        inputStream.CopyTo(gzipStream);   // .NET 4.0 extension method!
                    }

                    return outputStream.ToArray();
                }
            }
        }
        finally
        {
            Thread.CurrentThread.Priority = previousThreadPriority;
        }
    }


    public static bool UploadBlob(byte[] bytes, string description, Preferences preferences)
    {
        var uploaded = true;
        // Paired with the decrement in finally, so the count stays balanced when the proxy throws.
        Interlocked.Increment(ref _numCurrentUploads);
        try
        {
            var velbebexAzureProxy = new BatteryTest.AzureProxy.VelbebexAzureProxy(preferences.GetValue("user.batteryuploadapiurl", (string)null));
            velbebexAzureProxy.UploadByteArrayAsBlockBlob(bytes, description);
            Interlocked.Increment(ref _numCurrentUploadsFinished);
        }
        catch (Exception exception)
        {
            // Failures are traced and turned into a false return rather than thrown, so UploadData
            // reports them through its else branch.
            uploaded = false;
            Tracer.WriteException("Battery test upload", exception, true);
        }
        finally
        {
            Interlocked.Decrement(ref _numCurrentUploads);
        }
        return uploaded;
    }

    public static string GetBlobName(string serial)
    {
        // Serial "AB12" gives "ab12.batterydata.gz"; invariant lower case gives the same name
        // whatever case the serial arrives in, so BlobExists and UploadData agree.
        return (serial + ".batterydata.gz").ToLowerInvariant();
    }
    public static bool BlobExists(string serial, Preferences preferences)
    {
        var blobname = GetBlobName(serial);
        var velbebexAzureProxy = new BatteryTest.AzureProxy.VelbebexAzureProxy(preferences.GetValue("user.batteryuploadapiurl", (string)null));
        return velbebexAzureProxy.GetBlobExists(blobname);
    }

    public void UploadData(string serial)
    {
        try
        {
            // A null Data throws here and lands in the outer catch, which reports it as a
            // gzip/upload error.
            new AzureUploadNotification(NotificationId, "GZipping data (" + Data.Length + " bytes before compression).").Send(FeedbackForm);
            var gzippedBytes = Compress(Data);
            new AzureUploadNotification(NotificationId, "GZipping complete (" + gzippedBytes.Length + " bytes after compression).").Send(FeedbackForm);

            // Both conditions must hold: with the checkbox cleared, an 11 MB compressed blob is
            // still uploaded.
            if (gzippedBytes.Length > MaxBlobBytes && EnforceSizeLimit)
            {
                Tracer.WriteLine(TraceLevel.Info, "Blob too large after gzipping, not uploading", true);
                new AzureUploadNotification(NotificationId, "After gzipping file is too large, not uploading.").Send(FeedbackForm);
                return;
            }

            Tracer.WriteLine(TraceLevel.Info, "Uploading", true);
            new AzureUploadNotification(NotificationId, "Uploading.").Send(FeedbackForm);
            var blobname = GetBlobName(serial);
            if (UploadBlob(gzippedBytes, blobname, Preferences.Instance))
            {
                Tracer.WriteLine(TraceLevel.Info, "Upload completed", true);
                new AzureUploadNotification(NotificationId, "Uploading completed.").Send(FeedbackForm);
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, "An error occurred during uploading.", true);
                new AzureUploadNotification(NotificationId, "An error occurred during uploading.").Send(FeedbackForm);
            }
        }
        catch (Exception exception)
        {
            // Catches failures from compression and from sending notifications; upload failures
            // are already caught inside UploadBlob.
            Tracer.WriteException("Battery test plug-in upload failed", exception, true);
            new AzureUploadNotification(NotificationId, "Error gzipping/uploading: " + exception.Message).Send(FeedbackForm);
        }
    }
}
