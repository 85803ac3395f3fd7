/*
 * Lets hashed collections find duplicate PIDs via IsDuplicate; a duplicate must share both Pid and
 * Formula, which the hash combines.
 */
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    public class PidDuplicateEqualityComparer : IEqualityComparer<ObdiiBase<double>>
    {

        public bool Equals(ObdiiBase<double> x, ObdiiBase<double> y)
        {
            return x.IsDuplicate(y);
        }

        public int GetHashCode(ObdiiBase<double> obj)
        {
            return obj.Pid ^ obj.Formula.GetHashCode();
        }
    }
}
