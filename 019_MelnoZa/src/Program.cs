/*
 * Main is the application entry point. It attaches to a parent console and registers the exit
 * action and types. It then opens the trace file, logs environment details to it, and hands
 * control to a ShutdownHandler built from four callbacks: build and run the main form, attach
 * plugin crash files, close the form, and log a crash. The static exitCode is set only through
 * ExitCode and is returned once the handler is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Configuration;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using Velbebex.Common.WMI;
using SysMon;
using Velbebex.ErrorReporting;
using Velbebex.UsageStats;

using MelnoZa;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using Velbebex.WebServices;
using SysMon.AppInfo;
using NorleFen.Diagnostics.AppInfo;

static class Program
{
  /// <summary>
  /// Stays 0 unless ExitCode sets it.
  /// </summary>
  private static int exitCode;
  [System.Runtime.InteropServices.DllImport("kernel32.dll")]
  static extern bool AttachConsole(int dwProcessId);

  /// <summary>
  /// The main application form.
  /// </summary>
  public static MainForm MainForm { get; private set; }

  /// <summary>
  /// The main entry point for the application.
  /// </summary>
  [STAThread]
  static int Main(string[] args)
  {
    // AttachConsole(-1) attaches to the parent process's console; its return value is ignored, so
    // a launch with no parent console goes on silently.
    AttachParentConsole();
    // Registered early so any error reported with the exit action goes through ExitApplication and
    // sets exitCode.
    ErrorMessageHandler.ApplicationExitAction = ExitApplication;
    Bootstrap.RegisterTypes();
    var message = new System.Text.StringBuilder();
    message.AppendLine("      ooooooooo.    o8o                              ");
    message.AppendLine("      `888   `Y88.  `''                              ");
    message.AppendLine("       888   .d88' oooo   .ooooo.   .ooooo.          ");
    message.AppendLine("       888ooo88P'  `888  d88' `'Y8 d88' `88b         ");
    message.AppendLine("       888          888  888       888   888         ");
    message.AppendLine("       888          888  888   .o8 888   888         ");
    message.AppendLine("      o888o        o888o `Y8bod8P' `Y8bod8P'         ");
    message.AppendLine("                                                     ");
    message.AppendLine("                                                     ");
    message.AppendLine("   You are looking, we are hiring!                   ");
    message.AppendLine("                                                     ");
    message.AppendLine("   If you think you have what takes to make awesome  ");
    message.AppendLine("   apps like this one, visit http://careers.example/ ");

    AppResources.Initialise("MelnoZa", "PDOem*.dll");

    System.Threading.Thread.CurrentThread.Name = "MainGui";
    // The tracer must be open before InitialiseTraceLogging, which writes to it straight away.
    Tracer.OpenTracer(GetTraceFile());

    InitialiseTraceLogging();

    var reporter = ExceptionReporterFactory.Create();
    // The using block disposes the handler once RunApplication returns, and only then is exitCode
    // read.
    using (var shutdownHandler = new Velbebex.ErrorReporting.ShutdownHandler(
        reporter,
        () => ProcessCommandLineArgs(args),
        () => AddPluginFilesToCrashReport(reporter),
        () => CloseApplication(),
        app => LogApplicationCrash(app)))
    {
      shutdownHandler.RunApplication(null);
    }

    return exitCode;
  }

  private static void AttachParentConsole()
  {
    AttachConsole(-1);
  }

  /// <summary>
  /// Closes the trace listener before collecting files. Any exception is discarded, so a failure
  /// here adds no further error while a crash report is being built.
  /// </summary>
  private static void AddPluginFilesToCrashReport(IExceptionReporter exceptionReporter)
  {
    try
    {
      Tracer.TraceListener?.Close();

      var pluginCrashReportFiles = PluginLoader.PluginDescriptors.SelectMany(d => d.CrashReportFiles);
      foreach (var pluginCrashReportFile in pluginCrashReportFiles)
      {
        exceptionReporter.Files.Add(pluginCrashReportFile);
      }
    }
    catch
    {
    }
  }

  /// <summary>
  /// If parsing fails, the error goes to a message box and the log file and requests exit. The
  /// method then returns before any form exists, so no message loop starts.
  /// </summary>
  private static void ProcessCommandLineArgs(string[] args)
  {
    CommandLineParser parser;
    try
    {
      parser = new CommandLineParser(args);
      // Usage statistics are turned off when an ATFX conversion is requested.
      UsageStatsManager.DisableUsageStats = parser.AtfxConversionRequested;
    }
    catch (MelnoZa.Common.Exceptions.ErrorMessageException exc)
    {
      ErrorMessageHandler.ReportError(exc, ReportActions.ShowErrorMessageMsgBox | ReportActions.WriteToLogFile | ReportActions.ExitApplication);
      return;
    }
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Program.Main(" + BrivaVik.ArrayTools.ToString(args) + ")");

    // Windows Forms Application
    Application.EnableVisualStyles();
    // Both visual-style calls must come before the first window is created, which WinForms
    // enforces for SetCompatibleTextRenderingDefault.
    Application.SetCompatibleTextRenderingDefault(false);
    // Set before MainForm is constructed, from the same parser flag that disables usage stats.
    MainForm.PreventInitialFormActivation = parser.AtfxConversionRequested;
    MainForm mainForm  =new MainForm(parser);
    // The static property is set before Application.Run, so CloseApplication can reach the form;
    // MelnoZaHelp gets the same instance.
    MainForm = mainForm ;
    MelnoZaHelp.MainForm = mainForm;
    Application.Run(MainForm);
  }

  private static void LogApplicationCrash(Exception ex)
  {
    CustomLogger.Log(new ApplicationErrorLogEntry(ex));
  }

  /// <summary>
  /// Returns quietly when no form was created, such as after a parse error. Calls from other
  /// threads are sent to the UI thread through Invoke, because WinForms controls must be closed on
  /// the thread that created them.
  /// </summary>
  private static void CloseApplication()
  {
    if (MainForm == null)
      return;

    if (MainForm.InvokeRequired)
    {
      MainForm.Invoke(new MethodInvoker(() => MainForm.Close()));
      return;
    }

    MainForm.Close();
  }

  private static void InitialiseTraceLogging()
  {
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Using default culture: " + System.Threading.Thread.CurrentThread.CurrentUICulture.EnglishName + ".");

    // 'AppName()' & Application.ProductVersion
    const string ApplicationInfoFilter = "ApplicationInfo";
    var appName = UserAgentHelper<AppUserAgent>.Instance.AppName();
    // Keeps the text before the first '+': "1.2.3+abc" becomes "1.2.3", and a version with no '+'
    // is kept whole.
    var appVersion = Application.ProductVersion.Split('+')[0];
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Application '{appName}' (version {appVersion}) starting.", filter: ApplicationInfoFilter);
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, UserAgentHelper<AppUserAgent>.Instance.UniqueId
        , filter: "ID"
        );

    // Computer Model & Manufacturer
    // OS Version
    const string EnvironmentFilter = "Environment";
    // The OS, .NET and directory lines sit inside the loop, so they repeat for each computer entry
    // and are skipped if the collection is empty.
    foreach (var computer in ComputerCollection.GetAll())
    {
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Manufacturer: " + computer.Manufacturer + ", Model: " + computer.Model, filter: EnvironmentFilter);
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "OS Version - " + Environment.OSVersion.VersionString, filter: EnvironmentFilter);
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, ".net Version - " + Environment.Version?.ToString(), filter: EnvironmentFilter);
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Current Directory - " + Environment.CurrentDirectory, filter: EnvironmentFilter);
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Total Physical Memory {computer.TotalPhysicalMemory}", filter: EnvironmentFilter);
    }

    // Processor Count, Processor Name & Caption
    var processors = ProcessorCollection.GetAll();
    // The processor count is logged before the per-processor name and architecture lines, each
    // prefixed by its DeviceID.
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Processor Count - " + processors.Count.ToString(), filter: EnvironmentFilter);
    foreach (var processor in processors)
    {
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"{processor.DeviceID} {processor.Name}", filter: EnvironmentFilter);
      Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"{processor.DeviceID} Architecture: {processor.Architecture}, Address Width: {processor.AddressWidth}", filter: EnvironmentFilter);
    }

    // Command Line
    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Command Line - " + Environment.CommandLine, filter: EnvironmentFilter);
  }

  private static void ExitApplication(CommandLineExitCode exitCode)
  {
    ExitCode((int)exitCode);
  }

  /// <summary>
  /// Stores the code, then Application.Exit ends the message loop so Main can return the code.
  /// </summary>
  private static void ExitCode(int code)
  {
    exitCode = code;
    Application.Exit();
  }

  /// <summary>
  /// Uses the configured LogsFolderLocation only when it is set and passes VerifyPath. The
  /// timestamp reaches milliseconds, so separate starts get distinct names. An
  /// UnauthorizedAccessException there falls back to a plain trace.xml in the default location.
  /// </summary>
  private static FileStream GetTraceFile()
  {
    var logLocation = ConfigurationManager.AppSettings["LogsFolderLocation"];
    if (logLocation != null && ApplicationPaths.VerifyPath(logLocation))
    {
      var fname = String.Format("AltaVanTrace_{0:dd-MM-yy_HHmmss-fff}.xml", DateTime.Now);
      try
      {
        return ApplicationPaths.CreateLocalUserFile(fname, logLocation);
      }
      catch (UnauthorizedAccessException)
      { }
    }
    return ApplicationPaths.CreateLocalUserFile("trace.xml");
  }

}
