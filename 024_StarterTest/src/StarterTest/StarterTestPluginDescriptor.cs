using MelnoZa.Common;

namespace StarterTest
{
    public class StarterTestPluginDescriptor : MelnoZaPluginDescriptor
    {
        // The name files are saved under (StarterTestSerializer's stream id); the host matches a
        // file's first string against it when the file is opened.
        public override string Name => "StarterTest";

        protected override string DefaultTitle => "BRATAVIK Starter Test";

        /// <summary>
        /// Each call creates a new form tied to this descriptor.
        /// </summary>
        public override IMelnoZaPlugin CreatePlugIn()
        {
            return new StarterTestForm(this);
        }
    }
}
