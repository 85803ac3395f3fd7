/*
 * Decides whether a given PID request duplicates this object.
 */
namespace Velbebex.Automotive.OBD.Commands
{
    public interface IDuplicateCheck
    {
        bool IsDuplicate(IObdiiPidLowerRequest pid);
    }
}
