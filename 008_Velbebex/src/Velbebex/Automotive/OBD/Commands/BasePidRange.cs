/*
 * Base for PID ranges: derived types give inclusive Min and Max, Contains tests a PID against
 * both, and IgnoreList yields the Pid of a new ObdiiVehicleSpeed request on every read.
 */
using QuavoRix;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.OBD.Commands
{
    public abstract class BasePidRange : IPidRange
    {
        public abstract int Min { get; }
        public abstract int Max { get; }
        public static IEnumerable<int> IgnoreList
        {
            get
            {
                return new IObdiiPidLowerRequest[]
                {
                    new ObdiiVehicleSpeed(null)
                }.Select(x => (int)x.Pid);
            }
        }

        public bool Contains(int pid)
        {
            return pid >= Min && pid <= Max;
        }
    }
}
