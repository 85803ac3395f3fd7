/*
 * Lets a device series list the indexes of its channels that support IEPE.
 */
namespace Velbebex.Devices
{
    public interface IDeviceSeriesSupportsIEPE
    {
        int[] IEPEChannelIndexes { get; }
    }
}
