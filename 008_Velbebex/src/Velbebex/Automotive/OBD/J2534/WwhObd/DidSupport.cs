/*
 * Support state of a DID; Unconfirmed is 0, the default.
 */
namespace Velbebex.Automotive.OBD.J2534.WwhObd
{
    public enum DidSupport
    {
        Unconfirmed, Supported, NotSupported
    }
}
