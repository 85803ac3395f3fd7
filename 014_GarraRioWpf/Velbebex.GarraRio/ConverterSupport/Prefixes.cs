using Converters;

namespace GarraRio.Resources
{
    /// <summary>
    /// GarraRio's hidden coupling labels (ChannelCouplingConverter reads them). Their text is held in a resource
    /// this source does not include, so each label fails alone.
    /// </summary>
    internal static class Prefixes
    {
        public static readonly HiddenText ScaledValue01 = new HiddenText(1);
        public static readonly HiddenText ScaledValue02 = new HiddenText(2);
        public static readonly HiddenText ScaledValue03 = new HiddenText(3);
        public static readonly HiddenText ScaledValue04 = new HiddenText(4);
        public static readonly HiddenText ScaledValue05 = new HiddenText(5);
        public static readonly HiddenText ScaledValue06 = new HiddenText(6);

        /// <summary>A hidden text of the resource.</summary>
        internal sealed class HiddenText
        {
            private readonly int _index;

            public HiddenText(int index) => _index = index;

            public string Text => throw new HiddenValueException(nameof(Prefixes), _index);
        }
    }
}
