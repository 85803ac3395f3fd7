/*
 * A trigger source whose only member is the fixed name External.
 */
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices
{
    public class ExternalTrigger : ITriggerSource
    {
        public string Name
        {
            get { return "External"; }
        }
    }
}
