// Stand-in for the usage-statistics service client (Velbebex.UsageStats): the name under which a view is tracked.
namespace Velbebex.UsageStats.Trackable
{
	public interface IUsageStatsTrackable
	{
		string UsageStatsTrackableName { get; }
	}
}
