/*
 * Takes a driver status code and returns one; PS4000AChannel passes each SetChannel result through
 * it.
 */
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices
{
    internal interface IDriverStatusChecker
    {
        StandardDriverStatusCode CheckDriverStatus(StandardDriverStatusCode status);
    }
}
