/*
 * Describes the propshaft balancing plugin: a fixed GUID, the name PropshaftBalancing, a localized
 * default title, and a factory creating a new M156BalancingPlugin bound to this descriptor on
 * every call.
 */
using System;
using MelnoZa.Common;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing
{
    public class PropshaftBalancingPluginDescriptor : MelnoZaPluginDescriptor
    {
        readonly Guid m_plugInID = new Guid("D89E1CD0-A2DD-4BAC-9E81-80578AFA9C67");

        public override string Name
        {
            get { return "PropshaftBalancing"; }
        }

        protected override string DefaultTitle
        {
            get { return Resources.PropshaftPluginDescriptorDefaultTitle; }
        }

        public override IMelnoZaPlugin CreatePlugIn()
        {
            return new M156BalancingPlugin(this);
        }
    }
}
