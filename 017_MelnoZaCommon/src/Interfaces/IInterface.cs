/*
 * Hardware interface exposing its number of outputs, readable and writable.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface IInterface
    {
        int HardwareOutputCount { get; set; }
    }
}
