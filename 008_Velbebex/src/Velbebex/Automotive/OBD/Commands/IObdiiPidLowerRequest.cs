/*
 * PID request combining mode-level response handling, deep copy, duplicate checks, a settable
 * failure count and a timeout.
 */
using NorleFen;

namespace Velbebex.Automotive.OBD.Commands
{
    public interface IObdiiPidLowerRequest : IObdiiModeLowerRequest, IDeepCopy<IObdiiPidLowerRequest>, IDuplicateCheck
    {
        /// <summary>
        /// Gets the full Pid
        /// </summary>
        byte Pid { get; }
        int FailedResponseCount { get; set; }
        uint TimeoutInMilliseconds { get; }
    }
}
