/*
 * A trigger source standing for no trigger, always named None.
 */
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices
{
    public class NoTrigger : ITriggerSource
    {
        public string Name
        {
            get { return "None"; }
        }
    }
}
