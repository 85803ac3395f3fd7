/*
 * Registers the battery test with the host under the fixed name "StartTest", with its title taken
 * from resources, and creates a new BatteryTestForm bound to this descriptor on each CreatePlugIn
 * call.
 */
using System.Windows.Forms;
using MelnoZa.Common;
using BatteryTest.Properties;


namespace BatteryTest
{
    public class BatteryTestPluginDescriptor : MelnoZaPluginDescriptor
    {
        public override string Name
        {
            get { return "StartTest"; }
        }

        protected override string DefaultTitle
        {
            get { return Resources.PluginTitle; }
        }

        public override IMelnoZaPlugin CreatePlugIn()
        {
            return new BatteryTestForm(this);
        }
    }
}
