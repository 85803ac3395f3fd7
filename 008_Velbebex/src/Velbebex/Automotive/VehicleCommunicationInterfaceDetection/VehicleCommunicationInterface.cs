/*
 * Base for detected interfaces: each supplies a display name and a protocol list, and subclasses'
 * ToString text joins the protocols with commas, giving an empty string when there are none.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
	public abstract class VehicleCommunicationInterface
	{
		public abstract string DisplayName
		{
			get;
		}

		public abstract ReadOnlyCollection<string> SelectableProtocols
		{
			get;
		}

		protected string ProtocolsAvailableForSelection
		{
			get
			{
				return string.Join(", ", SelectableProtocols);
			}
		}
	}
}
