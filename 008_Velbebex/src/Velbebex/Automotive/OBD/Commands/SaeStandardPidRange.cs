/*
 * Gives the SAE standard PID range as the full byte span, 0x00 to 0xFF.
 */
namespace Velbebex.Automotive.OBD.Commands
{
    public class SaeStandardPidRange : BasePidRange
    {
        public override int Min { get { return 0x00; } }
        public override int Max { get { return 0xFF; } }
    }
}
