/*
 * Verdicts that StarterTestAnalyser.Run returns; OK comes only after every earlier threshold test
 * has passed.
 */
using System.Diagnostics.CodeAnalysis;

namespace StarterTest.Analyser
{
    [SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "Could be serialized, so shouldn't change")]
    public enum StarterTestResult
    {
        OK,
        Aborted,
        Connection,
        Solenoid,
        Motor,
        Unknown
    }
}
