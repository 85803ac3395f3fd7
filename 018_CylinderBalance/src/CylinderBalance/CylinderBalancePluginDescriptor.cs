/*
 * Describes the cylinder balance plugin to the host framework: a fixed internal name, a title read
 * from resources, and a factory that binds each new plugin to this descriptor.
 */
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.Preferences;
using BrivaVik.Signals;
using BrivaVik.Units;
using System.Windows.Forms;

namespace CylinderBalance
{
	public class CylinderBalancePluginDescriptor : MelnoZa.Common.MelnoZaPluginDescriptor
	{
		public override string Name
		{
			get { return "CylinderBalance"; }
		}
		protected override string DefaultTitle
		{
			get { return Properties.Resources.PluginTitle; }
		}
		/// <summary>
		/// Each call returns a new plugin instance.
		/// </summary>
		public override MelnoZa.Common.IMelnoZaPlugin CreatePlugIn()
		{
			CylinderBalancePluginDescriptor plugInDescriptor = this;
			return new CylinderBalance(plugInDescriptor);
		}
	}
}
