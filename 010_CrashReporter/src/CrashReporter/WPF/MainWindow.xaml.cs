/*
 * Shows the crash dialog: reads the crashed program's path, exit code and optional culture from
 * the command line, and loads localised texts and an image as read-only properties. The user can
 * open a report viewer, then choose to send or not. Every close hands the report to
 * ReportBuilder.HandleReport and saves preferences, restarting only after a button choice with the
 * restart preference set.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CrashReporter.Common;
using CrashReporter.Common.CrashPreferences;

namespace CrashReporter.WPF;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public string ApplicationCrashedMessage => applicationCrashedMessage;
    public string ApplicationCrashedReportMessage => applicationCrashedReportMessage;
    public string HyperlinkMessage => hyperlinkMessage;
    public string ResetApplicationMessage => resetApplicationMessage;
    public string SendButtonText => sendButtonText;
    public string DontSendButtonText => dontSendButtonText;
    public string HyperlinkButtonText => hyperlinkButtonText;

    /// <summary>
    /// Backed by the preferences object, so a change here is written out when Process saves on
    /// close.
    /// </summary>
    public bool RestartApplication
    {
        get => prefs.RestartApp;
        set => prefs.RestartApp = value;
    }

    public BitmapImage ApplicationCrashedImage
    {
        get
        {
            // The image is looked up on every read; a missing resource or one that is not a byte
            // array yields an empty BitmapImage.
            var imageBytes = resourceManager.GetLocalisedObject(applicationCrashedImage) as byte[];
        
            if(imageBytes is not null)
            {
                using var stream = new MemoryStream(imageBytes);
                var image = new BitmapImage();
				
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image stays usable after the
                // using block disposes it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();

                return image;
            }
			
            return new BitmapImage();
        }
    }

    public MainWindow()
    {
        prefs = new();
		
        // Index 0 is this program; 1 holds the executable to restart, 2 the exit code and 3 an
        // optional culture name.
        var args = Environment.GetCommandLineArgs();
		
        executablePath = args.Length > 1 ? args[1] : string.Empty;
        exitCode = args.Length > 2 ? args[2] : defaultExitCode;

        // An unknown culture name makes the CultureInfo constructor throw, ending construction and
        // reaching the message box in App.
        var culture = args.Length > 3
            ? new(args[3])
            : CultureInfo.CurrentCulture;

        this.resourceManager = new(culture, Strings.ResourceName);

        // Title and first message share one key; each resource must be a string or the cast
        // throws.
        Title = (string)resourceManager.GetLocalisedObject(Strings.ApplicationCrashed)!;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        applicationCrashedMessage = (string)resourceManager.GetLocalisedObject(Strings.ApplicationCrashed)!;
        applicationCrashedReportMessage = (string)resourceManager.GetLocalisedObject(Strings.ApplicationCrashedReport)!;
        resetApplicationMessage = (string)resourceManager.GetLocalisedObject(Strings.ResetApplication)!;
        dontSendButtonText = (string)resourceManager.GetLocalisedObject(Strings.DontSendButton)!;
        sendButtonText = (string)resourceManager.GetLocalisedObject(Strings.SendButton)!;
        hyperlinkMessage = (string)resourceManager.GetLocalisedObject(Strings.HyperlinkMessage)!;
        hyperlinkButtonText = (string)resourceManager.GetLocalisedObject(Strings.HyperlinkButton)!;
		
        InitializeComponent();
    }

    /// <summary>
    /// Marks a choice as made so OnClosed applies the restart preference, while passing false for
    /// sending.
    /// </summary>
    private void OnDontSendButtonClicked(object? sender, EventArgs e)
    {
        processed = true;
        sendReport = false;
        Close();
    }
	
    private void OnSendButtonClicked(object? sender, EventArgs e)
    {
        processed = true;
        sendReport = true;
        Close();
    }
	
    /// <summary>
    /// The report is built afresh per click; a null or empty result shows the builder's fallback
    /// text instead.
    /// </summary>
    private void OnClick(object sender, MouseButtonEventArgs e)
    {
        var report = ReportBuilder.BuildReport(exitCode, resourceManager, out var fallback);
        var viewer = new CrashReportViewer(string.IsNullOrEmpty(report) ? fallback : report, Title, this);
		
        viewer.ShowDialog();
    }

    /// <summary>
    /// Closing without either button, such as from the title bar, means no send and no restart
    /// whatever the preference says.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
		
        if(processed)
        {
            Process(RestartApplication, sendReport);
        }
        else
        {
            Process(false, false);
        }
    }

    /// <summary>
    /// Preferences are saved on every close, so a changed restart setting persists even when no
    /// choice was made.
    /// </summary>
    private void Process(bool restartApp, bool sendReport)
    {
        ReportBuilder.HandleReport(exitCode, sendCrashReportPath, allReportsPath, sendReport);
        prefs.SavePreferences();
		
        if(restartApp)
        {
            RestartProcess();
        }
    }

    private void RestartProcess()
    {
        try
        {
            // An empty path or failed start throws and is swallowed, so closing still completes;
            // the returned handle is disposed at once.
            using var process = System.Diagnostics.Process.Start(new ProcessStartInfo { WindowStyle = ProcessWindowStyle.Normal, CreateNoWindow = true, FileName = executablePath });
        }
        catch(Exception)
        {

        }
    }

    private readonly string executablePath;

    private readonly string exitCode;

    // The exit code when none is given: no number, so the report is the builder's fallback text.
    private const string defaultExitCode = "";

    private const string applicationCrashedImage = "ApplicationCrashedImage";

    // Every report is kept in the first folder; one the user chose to send is copied to the second as well.
    private readonly string allReportsPath = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "CrashReports");

    private readonly string sendCrashReportPath = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "CrashReportsToSend");

    private readonly string applicationCrashedMessage;

    private readonly string applicationCrashedReportMessage;

    private readonly string hyperlinkMessage;

    private readonly string resetApplicationMessage;

    private readonly string sendButtonText;

    private readonly string dontSendButtonText;

    private readonly string hyperlinkButtonText;

    private readonly CrashReporterResourceManager resourceManager;

    private readonly CrashReporterPreferences prefs;

    /// <summary>
    /// Set only by the two buttons; false means the window closed some other way.
    /// </summary>
    private bool processed;

    private bool sendReport;
}
