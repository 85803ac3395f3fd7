namespace RP1210
{
	/// <summary>
	/// A list of protocols supported by the RP1210 API Spec
	/// </summary>
    public enum Rp1210ProtocolConnection
    {
	    /// <summary>
	    /// These values are ordinals in this enum, not strings sent to the driver; ClientConnect
	    /// takes the protocol as text.
	    /// </summary>
	    CAN = 0,
	    J2284 = 1,
	    J1939 = 2,
	    ISO15765 = 3,
	    J1708 = 4,
	    PLC = 5,
	    J1850_104k = 6,
	    J1850_416k = 7,
	    ISO9141 = 8,
	    KWP2000 = 9
    }
}
