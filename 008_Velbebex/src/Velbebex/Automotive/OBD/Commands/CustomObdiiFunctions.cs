using System;
using System.Linq;

namespace Velbebex.Automotive.OBD.Commands
{
    public static class CustomObdiiFunctions
    {
        /// <summary>
        /// Produces the signed number from an unsigned number from an OBDII command result.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int Signed(double value)
        {
            double d = Math.Floor(value);
            if (d < 0 || d > 255) throw new ArgumentOutOfRangeException(nameof(value));
            byte sb_x = (byte)d;
            if ((sb_x & 0x80) == 0) return sb_x;
            return -(((sb_x ^ 0xFF) + 1));
        }
    }
}
