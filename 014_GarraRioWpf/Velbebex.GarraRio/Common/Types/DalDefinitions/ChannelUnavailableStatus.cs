namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Whether a channel can be switched on, and if not, why.
    /// </summary>
    public enum ChannelUnavailableStatus
    {
        Available,
        NotFitted,
        InUse,
    }
}

namespace Velbebex.Services.Converters
{
    using Velbebex.Common.DalDefinitions;

    /// <summary>
    /// The icon and message of a channel that cannot be switched on (empty for one that can).
    /// </summary>
    public static class ChannelUnavailableStatusConverter
    {
        public static string GetIconResourceId(ChannelUnavailableStatus status) => status == ChannelUnavailableStatus.Available ? string.Empty : "ChannelUnavailable";

        public static string GetMessageResourceId(ChannelUnavailableStatus status) => status == ChannelUnavailableStatus.Available ? string.Empty : "ChannelUnavailable_" + status;
    }
}
