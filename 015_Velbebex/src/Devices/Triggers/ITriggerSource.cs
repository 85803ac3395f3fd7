/*
 * Anything a trigger can use as its source, identified only by its name.
 */
namespace Velbebex.Devices.Triggers
{
    public interface ITriggerSource
    {
        string Name { get; }
    }
}
