/*
 * Lets a channel hold an attached probe and look up built-in probes by name.
 */
namespace Velbebex.Devices
{
    public interface IProbeSource
    {
        IProbe Probe { get; set; }

        IProbe GetBuiltInProbe(string name);
    }
}
