using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using QuavoRix.Windows.Forms;
using MelnoZa.Common;

/// <summary>
/// Watches for changes in the Advanced diagnostic tool settings.json ensuring that the
/// application always uses the latest configuration from that file.
/// </summary>
internal sealed class AdvancedConfigurationWatcher : IDisposable
{
    private static readonly object s_instanceLock = new object();

    /// <summary>
    /// The single instance of the watcher.
    /// </summary>
    private static AdvancedConfigurationWatcher m_instance;

    //
    // Members
    //

    /// <summary>
    /// The filename of the Advanced diagnostic tool settings file.
    /// </summary>
    private readonly string m_filename;

    /// <summary>
    /// The path to the Advanced diagnostic tool settings file.
    /// </summary>
    private readonly string m_directory;

    /// <summary>
    /// The full path to the Advanced diagnostic tool settings file.
    /// </summary>
    private readonly string m_fullPath;

    /// <summary>
    /// Indicates whether or not <see cref="Dispose(bool)"/> has been called.
    /// </summary>
    private bool m_disposed;

    /// <summary>
    /// The system watcher object.
    /// </summary>
    private FileSystemWatcher m_watcher;

    /// <summary>
    /// The timer used to schedule notifications.
    /// </summary>
    private readonly System.Windows.Forms.Timer m_timer;

    /// <summary>
    /// The last known contents of the advanced settings file.
    /// </summary>
    private string m_contents;

    /// <summary>
    /// The advanced settings currently in effect.
    /// </summary>
    private Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration m_settings;

    /// <summary>
    /// The advanced settings have been loaded from the file.
    /// </summary>
    public event EventHandler Loaded;

    /// <summary>
    /// Loading the advanced settings from the file failed.
    /// </summary>
    public event EventHandler LoadFailed;

    [ExcludeFromCodeCoverage]
    public static AdvancedConfigurationWatcher Instance
    {
        get
        {
            lock (s_instanceLock)
            {
                if (m_instance is null)
                {
                    m_instance = new AdvancedConfigurationWatcher();
                }

                return m_instance;
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of <see cref="AdvancedConfigurationWatcher" />
    /// </summary>
    private AdvancedConfigurationWatcher()
    {
        m_filename = "Advanced diagnostic tool settings.json";
        m_directory = Velbebex.Common.Preferences.ApplicationPaths.LocalUserData;
        m_fullPath = Path.Combine(m_directory, m_filename);

        // The timer is a Windows Forms timer, so Tick runs on the UI thread; it starts disabled
        // and is only started by RestartTimer.
        m_timer = new System.Windows.Forms.Timer { Interval = TimerInterval, Enabled = false };
        m_timer.Tick += OnTimerFired;

        // The contents are cached before the first load so the first timer tick after an unrelated
        // event does not reload an unchanged file; null here means the file could not be read.
        m_contents = CheckContents();

        // The initial load passes no notification, so Loaded and LoadFailed are never raised from
        // the constructor, before anyone can have subscribed.
        LoadSettingsFromFile();
        UseDefaultFile();
    }

    /// <summary>
    /// Gets or sets a value indicating if the watcher is active or not.
    /// </summary>
    public bool IsWatching
    {
        get => m_watcher != null;
        set
        {
            if (value)
            {
                UseDefaultFile();
            }
            else
            {
                InactivityMode();
            }
        }
    }

    /// <summary>
    /// Gets the advanced settings currently in effect.
    /// </summary>
    public Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration GetConfiguration()
    {
        // Callers receive a deep copy, so changes they make never alter the settings in effect;
        // null until a file has parsed successfully.
        return m_settings?.DeepClone();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Stop watching the advanced settings files for changes and restart when requested.
    /// </summary>
    private void InactivityMode()
    {
        if (m_watcher != null)
        {
            // Raising is stopped before the handlers are detached and the watcher disposed, so no
            // further events reach this instance.
            m_watcher.EnableRaisingEvents = false;

            m_watcher.Changed -= WhenFileChanges;
            m_watcher.Created -= WhenFileIsCreated;

            m_watcher.Dispose();
            m_watcher = null;
        }
    }

    /// <summary>
    /// Initializes an advanced settings file watcher, ensuring that it produces events(m_filename should not be changed
    /// through it).
    /// </summary>
    private void UseDefaultFile()
    {
        if (m_watcher is null)
        {
            // The watcher cannot be created on a directory that does not exist, so the directory
            // is created first; this does nothing if it already exists.
            Directory.CreateDirectory(m_directory);

            m_watcher = new FileSystemWatcher(m_directory)
            {
                NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                Filter = m_filename
            };

            m_watcher.Changed += WhenFileChanges;
            m_watcher.Created += WhenFileIsCreated;

            // Start monitoring the directory.
            m_watcher.EnableRaisingEvents = true;
        }
    }

    private string CheckContents()
    {
        try
        {
            // Any read failure, such as a missing file or one still locked by the editor, is
            // reported as null rather than thrown.
            return File.ReadAllText(m_fullPath);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Schedules a check of the settings file on the UI thread.
    /// </summary>
    private void NotifyChange()
    {
        // FileSystemWatcher events arrive on a thread-pool thread, while the timer has to be
        // restarted on the UI thread.
        var form = MelnoZa.Common.MelnoZaHelp.MainForm;

        // If there is no analyser window open, there is nothing to notify
        if (form is null)
        {
            return;
        }

        // Each event restarts the two-second countdown, so a burst of saves produces only one
        // reload, two seconds after the last event.
        form.ExecuteOnUiThread(RestartTimer);
    }

    /// <summary>
    /// Fires when a timer has timepassed after an event has been raised, timers are stopped on raising new events and restarted.
    /// </summary>
    private void OnTimerFired(object sender, EventArgs e)
    {
        // The timer is stopped first, so each burst of events produces exactly one check.
        m_timer.Stop();
        TimerFired();
    }

    /// <summary>
    /// If there has been no events for a period of <see cref="TimerInterval"/> therefore
    /// handle the most recent event and ignore any they came before.
    /// </summary>
    private void TimerFired()
    {
        var newContents = CheckContents();

        // An unreadable file keeps the previous settings and cached contents, so the reload is
        // tried again on the next change.
        if (newContents != null)
        {
            // Events that leave the text identical, such as touching the timestamp, cause no
            // reload and no notification.
            if (newContents != m_contents)
            {
                m_contents = newContents;
                UpdateAdvancedSetting(m_contents, true);
            }
        }
    }

    /// <summary>
    /// Called when the file is created.
    /// </summary>
    /// <param name="source">The object that raised the event.</param>
    /// <param name="e">The file system event details.</param>
    private void WhenFileIsCreated(object source, FileSystemEventArgs e)
    {
        NotifyChange();
    }

    /// <summary>
    /// Called when the file content changes.
    /// </summary>
    /// <param name="source">The object that raised the event.</param>
    /// <param name="e">The file system event details.</param>
    private void WhenFileChanges(object source, FileSystemEventArgs e)
    {
        NotifyChange();
    }

    /// <summary>
    /// Update the advanced settings that are currently in effect.
    /// </summary>
    /// <param name="contents">The content of the settings file to load</param>
    /// <param name="notifyChange">If event subscribers should be notified of changes.</param>
    private void UpdateAdvancedSetting(string contents, bool notifyChange)
    {
        var initializeFromAdvancedSettings = false;
        try
        {
            var aSettings = Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration.FromJson(contents);

            // The flag is set only after FromJson returns, so the catch can tell a parse failure
            // from an exception raised by a Loaded subscriber.
            initializeFromAdvancedSettings = true;

            // On a parse failure m_settings keeps its previous value.
            m_settings = aSettings;

            if (notifyChange)
            {
                Loaded?.Invoke(this, EventArgs.Empty);
            }
        }
        catch (Exception)
        {
            if (notifyChange)
            {
                LoadFailed?.Invoke(this, EventArgs.Empty);
            }

            if (!initializeFromAdvancedSettings)
            {
                Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $@"Failed to load configuration file.  Its content was not valid ({m_fullPath}).", true);
            }
        }

        // This line is also written after a failed load.
        Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $@"Loaded configuration file - {m_fullPath}", true);
    }

    /// <summary>
    /// Load advanced settings from a file, when one exists.
    /// </summary>
    private void LoadSettingsFromFile()
    {
        try
        {
            // A missing or unreadable file at startup leaves m_settings null without any error.
            var fileContents = File.ReadAllText(m_fullPath);

            UpdateAdvancedSetting(fileContents, false);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Protected implementation of Dispose pattern.
    /// </summary>
    /// <param name="disposing">True if the managed resources should be disposed, false otherwise.</param>
    private void Dispose(bool disposing)
    {
        if (m_disposed)
        {
            return;
        }

        if (disposing)
        {
            InactivityMode();

            m_timer.Dispose();
        }

        m_disposed = true;
    }

    /// <summary>
    /// Notifications are sent only a certain interval after the last event has fired so that
    /// heavy load caused by a user repeatedly saving the file are not overloaded.  This
    /// interval is the time that the timer waits after the last event has fired before sending.
    /// </summary>
    private const int TimerInterval = 2000;

    private void RestartTimer()
    {
        m_timer.Stop();
        m_timer.Start();
    }
}
