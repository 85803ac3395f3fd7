/*
 * Sensor input settings: whether it is three-axis and whether it is IEPE.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface ISensorInput
    {
        bool ThreeAxis { get; set; }
        bool IsIepe { get; set; }
    }
}
