namespace Velbebex.Devices
{
    /// <summary>
    /// Marks a converter that stands for no hardware (it holds data loaded from a file), so callers
    /// skip capture and driver work for it.
    /// </summary>
    public interface ITestConverter
    {
    }
}
