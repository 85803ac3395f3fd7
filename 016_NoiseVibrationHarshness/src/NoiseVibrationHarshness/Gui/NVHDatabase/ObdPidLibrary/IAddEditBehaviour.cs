/*
 * Declares what an add or edit dialog for custom OBD PIDs supplies: a title, the field texts and a
 * duplicate check.
 */
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary
{
    public interface IAddEditBehaviour
    {
        string Title { get; }
        string Pid { get; }
        string Description { get; }
        string Formula { get; }
        string Units { get; }

        bool FoundDuplicate(ObdiiCustom pid);
    }
}
