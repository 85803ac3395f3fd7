/*
 * Pairs an unsigned filter ID with the AcceptedMessagesFilter settings it was started with, which
 * may be null; both are fixed by the constructor and only exposed through read-only properties.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using System.ComponentModel;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    [ImmutableObject(true)]
    public class ActiveJ2534MessageFilter
    {
        private readonly uint _filterId;
        private readonly AcceptedMessagesFilter _filterParameters;
    
        public ActiveJ2534MessageFilter(uint filterId, AcceptedMessagesFilter filterParameters = null)
        {
            _filterId = filterId;
            _filterParameters = filterParameters;
        }

        public uint FilterId => _filterId;
        public AcceptedMessagesFilter FilterParameters => _filterParameters;
    }
}
