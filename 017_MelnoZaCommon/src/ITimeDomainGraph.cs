/*
 * A time-domain graph that callers can ask to clear its plotted graphs.
 */
namespace MelnoZa.Common
{
	public interface ITimeDomainGraph
	{
		void ClearGraphs();
	}
}
