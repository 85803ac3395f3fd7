/*
 * Callback receiving a new state of the interface state machine.
 */
namespace Velbebex.Automotive.OBD
{
    public interface IVciStateMachineStateListener
    {
        void VciStateMachineStateChanged(VciStateMachineState stateMachineState);
    }
}
