/*
 * A UserStopException subtype with no extra data, distinguished only by type.
 */
using MelnoZa.Common;

namespace CylinderCompression
{
    public class RPMTooHighException : UserStopException
    {
        public RPMTooHighException()
        {
        }
    }
}
