/*
 * Contract for one analysis step. Run reads signals and other steps' results from the analyser
 * passed in.
 */
namespace BatteryTest.Interfaces
{
	public interface IProcessingStep
	{
        void Run(Analyser.BatteryTestAnalyser analyzer);
	}
}
