/*
 * Describes a serial port as a possible ELM interface. It keeps the port name, a display name, and
 * the port name split into a leftmost part and an optional numeric part, which VciDetector uses to
 * sort the ports. Every instance offers the same single protocol entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;
using System.Runtime;
using QuavoRix;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
	public class ElmVehicleCommunicationInterface : VehicleCommunicationInterface
	{
		private readonly string serialPortName;

		private readonly string displayName;

		private readonly string serialPortLeftmostPart;

		private readonly BigInteger? serialPortNumericPart;

		private readonly ReadOnlyCollection<string> selectableProtocols = new List<string>() {
			"Automatically detected"
		}.AsReadOnly();

		public ElmVehicleCommunicationInterface(string serialPortName)
		{
			this.serialPortName = serialPortName;
			// Uses the SerialPortName property, so the field must be assigned on the line above;
			// for port "COM3" the display name is "ELM (COM3)".
			this.displayName = "ELM (" + SerialPortName + ")";
			var (leftmostPart, numericPart) = StringTools.SplitFromPositiveIntegerSuffix(serialPortName);
			this.serialPortLeftmostPart = leftmostPart;
			this.serialPortNumericPart = numericPart;
		}

		public override string DisplayName
		{
			get { return displayName; }
		}

		public string SerialPortName
		{
			get { return serialPortName; }
		}

		public override ReadOnlyCollection<string> SelectableProtocols
		{
			get { return selectableProtocols; }
		}

		public string SerialPortLeftmostPart
		{
			get { return serialPortLeftmostPart; }
		}

		public BigInteger? SerialPortNumericPart
		{
			get { return serialPortNumericPart; }
		}

		public override string ToString()
		{
			return "Display name - \"" + DisplayName + "\".  Serial port, ELM presence unconfirmed.  User selectable protocols: " + ProtocolsAvailableForSelection + ".";
		}
	}
}
