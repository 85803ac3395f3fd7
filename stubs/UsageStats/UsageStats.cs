// Stand-in for the usage-statistics service client (Velbebex.UsageStats): the remote statistics server cannot be
// had. It honours the user's consent and records to the trace what would have been tracked; it sends nothing.
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common;
using Velbebex.UsageStats.Protocols.Measurement;

namespace Velbebex.UsageStats
{
	/// <summary>The user's consent to usage statistics.</summary>
	public interface IStatsPreferences
	{
		bool HasAllowedStats { get; set; }
		bool HasSetPreference { get; set; }
		bool FeatureEnabled { get; }
		void Reset();
	}

	/// <summary>The machine the statistics describe.</summary>
	public interface IEnvironment
	{
		string ScreenResolution { get; }
	}

	public abstract class UsageStatsManager
	{
		private MeasurementConfiguration _configuration;

		/// <summary>Turns tracking off for the whole run, whatever the user chose.</summary>
		public static bool DisableUsageStats { get; set; }

		public abstract IStatsPreferences Preferences { get; }

		protected abstract IEnvironment Environment { get; }

		protected abstract MeasurementConfiguration Configuration { get; }

		public void TrackPage(string page)
		{
			Track("page " + page);
		}

		public void TrackEvent(string action, string category)
		{
			Track("event " + category + ": " + action);
		}

		/// <summary>The configuration is read again at the next tracked item.</summary>
		public void ResetConfiguration()
		{
			_configuration = null;
		}

		private void Track(string item)
		{
			if (DisableUsageStats || !Preferences.FeatureEnabled)
				return;
			if (_configuration == null)
				_configuration = Configuration;
			Tracer.WriteLine(TraceLevel.Verbose, string.Format("Usage statistics for {0} {1} ({2}): {3} (not sent)",
				_configuration.ApplicationName, _configuration.Version, Environment.ScreenResolution, item), true);
		}
	}

	/// <summary>The consent check box and privacy text shown in the first-run dialog and the preferences.</summary>
	public class UsageStatisticsPanel : UserControl
	{
		private readonly CheckBox _allow = new CheckBox { Dock = DockStyle.Top, AutoSize = true };
		private readonly Label _privacy = new Label { Dock = DockStyle.Fill };
		private UsageStatsManager _manager;

		public UsageStatisticsPanel()
		{
			Controls.Add(_privacy);
			Controls.Add(_allow);
		}

		public void SetUsagePanel(UsageStatsManager manager, string applicationName, string privacyText)
		{
			_manager = manager;
			_allow.Text = "Send anonymous usage statistics to improve " + applicationName;
			_allow.Checked = manager.Preferences.HasAllowedStats;
			_privacy.Text = privacyText;
		}

		/// <summary>Stores the user's choice; from then on it counts as made.</summary>
		public void SaveChanges()
		{
			_manager.Preferences.HasAllowedStats = _allow.Checked;
			_manager.Preferences.HasSetPreference = true;
		}
	}
}

namespace Velbebex.UsageStats.Protocols.Measurement
{
	public class MeasurementConfiguration
	{
		public MeasurementConfiguration(string address, string applicationName, string version, string dataPath,
			string clientId, Dictionary<int, string> customDimensions)
		{
			Address = address;
			ApplicationName = applicationName;
			Version = version;
			DataPath = dataPath;
			ClientId = clientId;
			CustomDimensions = customDimensions;
		}

		public string Address { get; }
		public string ApplicationName { get; }
		public string Version { get; }
		public string DataPath { get; }
		public string ClientId { get; }
		public Dictionary<int, string> CustomDimensions { get; }
	}
}

namespace Velbebex.GarraRio.UsageStatistics
{
	public class WinformsEnvironment : UsageStats.IEnvironment
	{
		public string ScreenResolution
		{
			get
			{
				Rectangle bounds = Screen.PrimaryScreen.Bounds;
				return bounds.Width + "x" + bounds.Height;
			}
		}
	}
}
