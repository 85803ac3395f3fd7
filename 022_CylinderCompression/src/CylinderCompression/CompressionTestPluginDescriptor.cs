/*
 * Registers the compression test with the host under a fixed name and a localized title, and
 * creates plugin instances bound to this descriptor.
 */
using MelnoZa.Common;

namespace CylinderCompression
{
    public class CompressionTestPluginDescriptor : MelnoZaPluginDescriptor
    {
        public override string Name
        {
            get { return "CompressionTest"; }
        }

        protected override string DefaultTitle
        {
            get { return Properties.Resources.PluginTitle; }
        }

        public override IMelnoZaPlugin CreatePlugIn()
        {
            return new CompressionTest(this);
        }
    }
}
