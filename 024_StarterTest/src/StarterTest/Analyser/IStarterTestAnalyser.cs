/*
 * Contract for turning prepared capture arguments into one test verdict.
 */
namespace StarterTest.Analyser
{
    public interface IStarterTestAnalyser
    {
        StarterTestResult Run(StarterTestArgs args);
    }
}
