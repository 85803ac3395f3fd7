/*
 * Another message-only CylinderBalanceException subtype that can be caught apart from its base
 * type.
 */
namespace CylinderBalance
{
    public class RippleDetectionException : CylinderBalanceException
    {
        public RippleDetectionException(string message) : base(message)
        {

        }
    }
}
