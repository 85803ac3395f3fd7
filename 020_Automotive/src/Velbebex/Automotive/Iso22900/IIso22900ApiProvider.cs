/*
 * Discovers the available Iso22900Api instances and returns them as a sequence.
 */
using System.Collections.Generic;


namespace Velbebex.Automotive.Iso22900
{
    public interface IIso22900ApiProvider
    {
       IEnumerable<Iso22900Api> DiscoverApi();
    }
}
