using Velbebex.Common.DalDefinitions;

namespace NorleFen.DalDefinitions
{
    /// <summary>
    /// Input ranges that go with an intelligent probe.
    /// </summary>
    public static class VelbebexConnectRanges
    {
        public const ChannelRange PRV_Strain = ChannelRange.PRV_Strain;
    }
}
