/*
 * Maps between OBD-II protocol enum values, protocol name strings and the static Connect factories
 * of the J2534 protocol classes. GetProtocolName and ResolveConnectDelegate are reverse lookups
 * over the same five name constants. SelectConnector picks a factory and name either from a
 * vehicle type connection or from a VCI protocol label. All three share the lazily created
 * delegates in ConnectDelegateCache, so a lookup reuses the delegate created by an earlier one.
 */
using System;
using System.ComponentModel;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

internal static class ProtocolRegistry
{
	public const string Iso14230Name = "ISO14230";

	public const string J1850PwmName = "J1850PWM";

	public const string Iso15765Name = "ISO15765";

	public const string Iso9141Name = "ISO9141";

	public const string J1850VpwName = "J1850VPW";

	/// <summary>
	/// Any enum value outside these five cases throws InvalidEnumArgumentException, so a new
	/// protocol must be added here and in ResolveConnectDelegate.
	/// </summary>
	public static string GetProtocolName(ObdiiProtocol protocol)
	{
		switch (protocol)
		{
			case ObdiiProtocol.ISO14230:
				return Iso14230Name;

			case ObdiiProtocol.ISO15765:
				return Iso15765Name;

			case ObdiiProtocol.ISO9141:
				return Iso9141Name;

			case ObdiiProtocol.SAEJ1850PWM:
				return J1850PwmName;

			case ObdiiProtocol.SAEJ1850VPW:
				return J1850VpwName;

			default:
				throw new InvalidEnumArgumentException(string.Format("Please cater for {0} here", protocol));
		}
	}

	/// <summary>
	/// Matches only the exact, case-sensitive name constants above; any other name throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static ProtocolConnectionFactory ResolveConnectDelegate(
		string protocolName)
	{
		switch (protocolName)
		{
			case Iso14230Name:
				return ConnectDelegateCache.Iso14230Connect ?? (ConnectDelegateCache.Iso14230Connect = new ProtocolConnectionFactory(Iso14230Protocol.Connect));

			case Iso15765Name:
				return ConnectDelegateCache.Iso15765Connect ?? (ConnectDelegateCache.Iso15765Connect = new ProtocolConnectionFactory(Iso15765Base.Connect));

			case Iso9141Name:
				return ConnectDelegateCache.Iso9141Connect ?? (ConnectDelegateCache.Iso9141Connect = new ProtocolConnectionFactory(Iso9141Protocol.Connect));

			case J1850PwmName:
				return ConnectDelegateCache.J1850PwmConnect ?? (ConnectDelegateCache.J1850PwmConnect = new ProtocolConnectionFactory(J1850PwmProtocol.Connect));

			case J1850VpwName:
				return ConnectDelegateCache.J1850VpwConnect ?? (ConnectDelegateCache.J1850VpwConnect = new ProtocolConnectionFactory(J1850Vpw.Connect));

			default:
				throw new ArgumentOutOfRangeException(nameof(protocolName), protocolName, "Unknown protocol name");
		}
	}

	public static LabeledValue SelectConnector(
		VciAndProtocol vciAndProtocol, Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
	{
		// A non-null vehicle type connection takes precedence and the VCI label is ignored. Only a
		// PassThruConnection with a single OBD-II or UDS protocol item yields a factory, always
		// the ISO 15765 one; any other connection falls through to null.
		if (vehicleTypeConnection != null)
		{
			if (vehicleTypeConnection is PassThruConnection passThruConnection && passThruConnection.SingleObdiiOrUdsProtocolItemPresent)
			{
				return new LabeledValue(ConnectDelegateCache.Iso15765Connect
				                        ?? (ConnectDelegateCache.Iso15765Connect =
					                        new ProtocolConnectionFactory(Iso15765Base.Connect)),
					Iso15765Name);
			}
		}
		else
		{
			// These labels are display forms with spaces, distinct from the name constants. OBD,
			// UDS, WWH-OBD and EV all map to ISO 15765, and an unlisted label falls through to
			// null.
			switch (vciAndProtocol.Protocol)
			{
				case "J1850 PWM":
					return new LabeledValue(ConnectDelegateCache.J1850PwmConnect ?? (ConnectDelegateCache.J1850PwmConnect =
						new ProtocolConnectionFactory(J1850PwmProtocol.Connect)), J1850PwmName);

				case "J1850 VPW":
					return new LabeledValue(ConnectDelegateCache.J1850VpwConnect ?? (ConnectDelegateCache.J1850VpwConnect =
						new ProtocolConnectionFactory(J1850Vpw.Connect)), J1850VpwName);

				case "ISO 9141":
					return new LabeledValue(ConnectDelegateCache.Iso9141Connect ?? (ConnectDelegateCache.Iso9141Connect =
						new ProtocolConnectionFactory(Iso9141Protocol.Connect)), Iso9141Name);

				case "OBD":
				case "UDS":
				case "WWH-OBD":
					return new LabeledValue(ConnectDelegateCache.Iso15765Connect ?? (ConnectDelegateCache.Iso15765Connect =
						new ProtocolConnectionFactory(Iso15765Base.Connect)), Iso15765Name);

				case "ISO 14230":
					return new LabeledValue(ConnectDelegateCache.Iso14230Connect ?? (ConnectDelegateCache.Iso14230Connect =
						new ProtocolConnectionFactory(Iso14230Protocol.Connect)), Iso14230Name);

				case "EV":
					return new LabeledValue(ConnectDelegateCache.Iso15765Connect ?? (ConnectDelegateCache.Iso15765Connect =
						new ProtocolConnectionFactory(Iso15765Base.Connect)), Iso15765Name);
			}
		}
		// Null tells the caller that no connector was chosen.
		return null;
	}

	// we have our connect methods referenced through static members (for caching purposes).
	private static class ConnectDelegateCache
	{
		/// <summary>
		/// Each field starts null and is filled on first use by the lookups above.
		/// </summary>
		public static ProtocolConnectionFactory Iso14230Connect;
		public static ProtocolConnectionFactory Iso15765Connect;
		public static ProtocolConnectionFactory Iso9141Connect;
		public static ProtocolConnectionFactory J1850PwmConnect;
		public static ProtocolConnectionFactory J1850VpwConnect;
	}
}
