/*
 * Separates normal PID requests from live feedback requested while editing.
 */
namespace Velbebex.Automotive.OBD
{
    public enum ObdiiDataRequestType
    {
        Normal = 0,
        LiveFeedbackDuringEditing = 1,
    }
}
