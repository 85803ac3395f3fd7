/*
 * Names the plugin, takes its display title from resources, and builds a new CylinderBalancePlugin
 * bound to this descriptor.
 */
using System.Windows.Forms;
using CylinderBalance.Properties;

public class CylinderBalanceFactory : PluginDescriptorBase
{
	public override string Name => "CylinderBalance";
	protected override string DefaultTitle => Resources.PluginTitle;
	public override IPlugin CreatePlugin()
	{
		return new CylinderBalancePlugin(this);
	}
}
