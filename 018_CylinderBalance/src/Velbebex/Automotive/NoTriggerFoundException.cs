using System;
using System.Resources;

namespace Velbebex.Automotive
{
    /// <summary>
    /// Thrown when no trigger events of the chosen type are found on the trigger channel. The
    /// message is Velbebex.Automotive's NoTriggerFoundException_Default_Message.
    /// </summary>
    public class NoTriggerFoundException : Exception
    {
        public NoTriggerFoundException(TriggerTypes triggerTypes)
            : base(new ResourceManager("Velbebex.Automotive.Properties.Resources", typeof(SharedFunctions).Assembly)
                .GetString("NoTriggerFoundException_Default_Message"))
        {
            TriggerTypes = triggerTypes;
        }

        public TriggerTypes TriggerTypes { get; private set; }
    }
}
