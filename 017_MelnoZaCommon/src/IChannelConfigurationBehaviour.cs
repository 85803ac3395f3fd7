/*
 * Supplies the current channel configuration and its matching converter.
 */
using System.Collections.Generic;
using Velbebex.Devices;

namespace MelnoZa.Common
{
	public interface IChannelConfigurationBehaviour
	{
		IEnumerable<Channel> GetCurrentConfiguration();

		IConverter Converter { get; }
	}
}
