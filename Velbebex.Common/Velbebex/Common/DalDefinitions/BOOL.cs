using System.Runtime.InteropServices;

namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// The drivers' 16-bit boolean (0 is false, anything else true). Exactly two bytes, so it
    /// marshals as the native short.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    public struct BOOL
    {
        private short value;

        public static explicit operator BOOL(bool b)
        {
            return new BOOL { value = (short)(b ? 1 : 0) };
        }

        public static explicit operator bool(BOOL b)
        {
            return b.value != 0;
        }

        public override string ToString()
        {
            return ((bool)this).ToString();
        }
    }
}
