using MelnoZa.Common;

namespace StarterTest
{
    public class StarterTestPluginDescriptor : MelnoZaPluginDescriptor
    {
        public override string Name => DefaultTitle;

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
