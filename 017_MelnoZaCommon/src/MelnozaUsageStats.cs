/*
 * Collects usage statistics through a single lazily created manager. Static Track methods forward
 * page views and named events to that instance, while the overridden properties supply the consent
 * preferences, the runtime environment and a measurement configuration. The configuration carries
 * the stats address, the application name with spaces removed, this assembly's version, a local
 * user data folder, and a map holding the host OS and the converter model. Consent lives in
 * StatsPreferences, which keeps two flags in the application preferences.
 */
using System;
using Velbebex;
using Velbebex.Common;
using Velbebex.GarraRio.UsageStatistics;
using Velbebex.UsageStats;
using Velbebex.UsageStats.Protocols.Measurement;

namespace MelnoZa.Common
{
    public class MelnozaUsageStats : UsageStatsManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first calls to Instance
        /// still produce one manager.
        /// </summary>
        static readonly Lazy<MelnozaUsageStats> _instance = new Lazy<MelnozaUsageStats>(() => new MelnozaUsageStats());

        private MelnozaUsageStats() { }

        public static MelnozaUsageStats Instance
        {
            get { return _instance.Value; }
        }
        
        static readonly Lazy<StatsPreferences> _preferences = new Lazy<StatsPreferences>(() => new StatsPreferences(MelnoZa.Common.Preferences.Instance));

        /// <summary>
        /// Set by the host; while it returns null, the configuration reports "DemoDevice".
        /// </summary>
        static Func<Velbebex.Devices.IConverter> _currentConverter = () => null;

        public static Func<Velbebex.Devices.IConverter> CurrentConverter
        {
            get { return _currentConverter; }
            set { _currentConverter = value; }
        }

        /// <summary>
        /// Null until set, and read each time Configuration is built.
        /// </summary>
        static string _usageStatsAddress = null;

        /// <summary>
        /// The address to which stats will be sent
        /// </summary>
        public static string UsageStatsAddress {
            get { return _usageStatsAddress; }
            set { _usageStatsAddress = value; }
        }
        

        public override IStatsPreferences Preferences {
            get { return _preferences.Value; }
        }

        protected override IEnvironment Environment {
            get { return new WinformsEnvironment(); }
        }

        protected override MeasurementConfiguration Configuration {
            get
            {
                // Built anew on every read, so a changed converter or address shows up in the next
                // configuration. For example, an application name "Some App" is sent as "SomeApp".
                var systemDetails = new System.Collections.Generic.Dictionary<int, string>();

                systemDetails.Add(2, Velbebex.Common.Platform.HostOS.HostOperatingSystem.ToString());
                systemDetails.Add(3, CurrentConverter()  == null ? "DemoDevice" : CurrentConverter().Information.FullModelNumber);
                
                return new MeasurementConfiguration(UsageStatsAddress,
                (AppResources.GetString("ApplicationName", false, true) ?? MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("ApplicationName")).Replace(" ", ""),
                typeof(MelnozaUsageStats).Assembly.GetName().Version.ToString(), 
                Velbebex.Common.Preferences.ApplicationPaths.LocalUserData,
                null,
                systemDetails
                );
            }
        }

        public static void TrackPluginLoad(string plugin)
        {
            Instance.TrackPage(plugin);
        }

        public static void TrackNvhModeUsed(string nvhMode)
        {
            Instance.TrackEvent(nvhMode, "Vibration Signal Mode");
        }

        public static void TrackTachUsed(string tach)
        {
            Instance.TrackEvent(tach, "Engine RPM Selection");
        }

        public static void TrackViewUsed(string view)
        {
            Instance.TrackEvent(view, "Graph View Selection");
        }

        public static void TrackDeviceChanged(Velbebex.Devices.IConverter device)
        {
            // Resets the configuration held by the base manager before logging the device change
            // event.
            Instance.ResetConfiguration();
            Instance.TrackEvent("DeviceChanged", "Event");
        }
    }
}

/// <summary>
/// Maps the two consent flags onto string values in the preferences store, which are parsed back on
/// every read.
/// </summary>
class StatsPreferences : IStatsPreferences
{
    private const string HAS_ALLOWED_STATS = "HasAllowedStats";
    private const string HAS_SET_PREFERENCE = "HasSetPreference";
    
    readonly MelnoZa.Common.Preferences _preferences;

    public StatsPreferences(MelnoZa.Common.Preferences preferences)
    {
        _preferences = preferences;
    }

    public bool HasAllowedStats
    {
        // An absent value counts as allowed ("true"), while an absent HasSetPreference counts as
        // false, so FeatureEnabled stays false until the user has made a choice.
        get { return bool.Parse(_preferences.GetValue(HAS_ALLOWED_STATS, null) ?? "true"); }
        set { _preferences.SetValue(HAS_ALLOWED_STATS, value.ToString()); }
    }

    public bool HasSetPreference 
    { 
        get { return bool.Parse(_preferences.GetValue(HAS_SET_PREFERENCE, null) ?? "false"); }
        set { _preferences.SetValue(HAS_SET_PREFERENCE, value.ToString()); }
    }

    public bool FeatureEnabled
    {
        get { return HasSetPreference && HasAllowedStats; }
    }

    /// <summary>
    /// Writes explicit "false" values, so after a reset HasAllowedStats reads false instead of its
    /// absent-value default of true.
    /// </summary>
    public void Reset()
    {
        _preferences.SetValue(HAS_ALLOWED_STATS, "false");
        _preferences.SetValue(HAS_SET_PREFERENCE, "false");
    }
}
