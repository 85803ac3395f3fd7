/*
 * Consecutive primitive states, from Idle at 0x8010 to Waiting at 0x8014.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ComPrimitiveState : int
    {
        Idle = 0x8010,
        Executing = 0x8011,
        Finished = 0x8012,
        Canceled = 0x8013,
        Waiting = 0x8014,
    }
}
