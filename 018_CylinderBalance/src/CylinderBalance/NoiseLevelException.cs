/*
 * Distinct CylinderBalanceException subtype that carries only a message, so callers can catch it
 * separately.
 */
namespace CylinderBalance
{
    public class NoiseLevelException : CylinderBalanceException
    {
        public NoiseLevelException(string message) : base(message)
        {
        }
    }
}
