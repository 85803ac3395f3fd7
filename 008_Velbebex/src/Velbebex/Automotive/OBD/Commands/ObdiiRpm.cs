/*
 * Implements the fixed engine RPM PID: two data bytes are read as a big-endian 16-bit number and
 * divided by four, with "RPM" as the unit. Any two instances compare equal and share a hash code
 * because the PID never varies.
 */
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>
    /// NOTE: this class represents a specific ObdiiPID
    /// For documentation of other such classes, see the ObdiiBase class.
    /// </summary>
    public class ObdiiRpm : ObdiiBase<double>
    {
        public const double MaxRpm = 20000.0;

        public ObdiiRpm()
        {
            Unit = new UnitBase("RPM");
        }

        #region public override ObdiiMode TestMode
        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.Mode1; }
        }

        #endregion

        #region public override byte Pid
        public override byte Pid
        {
            get { return (byte)ObdiiPid.EngineRpm; }
        }
        #endregion

        #region public override uint TimeoutInMilliseconds
        public override uint TimeoutInMilliseconds
        {
            get { return 150; }
        }
        #endregion

        #region public override string Name
        public override string Name
        {
            get { return "RPM"; }
        }

        #endregion

        #region public override string Formula
        public override string Formula
        {
            // A text form of the calculation done in InterpretRawResponseData; the decoding there
            // does not use this string.
            get { return "((A*256)+B)/4"; }
        }
        #endregion

        #region public override void InterpretRawResponseData(byte[] response)
        public override void InterpretRawResponseData(byte[] response)
        {
            if (response != null)
            {
                // A null response, or one shorter than four bytes, leaves Result as it was.
                if (response.Length >= 4)
                {
                    // Bytes 2 and 3 form the value high byte first, so 0x1A, 0xF8 gives 6904, and
                    // 6904 / 4.0 = 1726 RPM.
                    var responseInUInt16 = QuavoRix.BigEndianBitConverter.ToUInt16(response, 2);

                    Result = (responseInUInt16 / 4.0);
                }
            }
        }
        #endregion

        #region public override bool Equals(object obj)
        public override bool Equals(object obj)
        {
            // Pid is constant, so this reduces to a type check.
            if (obj is ObdiiRpm && this.Pid == (byte)ObdiiPid.EngineRpm)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region public override int GetHashCode()
        public override int GetHashCode()
        {
            // Depends only on Pid, which keeps it consistent with Equals.
            return -420439790 + this.Pid.GetHashCode();
        }
        #endregion
    }
}
