/*
 * Flags for handling recordings with fewer than three channels.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface ILessThan3ChannelBehaviour
    {
        bool ValidateZAxis { get; }
        bool RevertToFourChannelDevice { get; }
    }
}
