/*
 * Names the error codes that events report for ComLogicalLinks, ComPrimitives and Modules. Each
 * code has a Description, and the prefix of that text says which kind of object raised the error.
 */
using System.ComponentModel;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// NoError is zero, so default(EventError) means no error. The other codes run from 0x100 to
    /// 0x109 without gaps.
    /// </summary>
    public enum EventError : uint
    {
        [Description("No error. Only returned on GetLastError if there were no previous errors for the requested handle.")]
        NoError = 0x00000000,
        [Description("ComLogicalLink/ComPrimitive Error: The structure of the received protocol frame is incorrect.")]
        FrameStructure = 0x00000100,
        [Description("ComLogicalLink/ComPrimitive Error: Error encountered during transmit of a ComPrimitive PDU.")]
        TransmitError = 0x00000101,
        [Description("ComLogicalLink/ComPrimitive Error: Error encountered in transmitting a TesterPresent message or in receiving an expected response to a TesterPresent message.")]
        TesterPresentError = 0x00000102,
        [Description("ComLogicalLink/ComPrimitive Error: Receive timer expired with no expected response received from the vehicle.")]
        ReceiveTimeout = 0x00000103,
        [Description("ComLogicalLink/ComPrimitive Error: Error encountered in receiving a message from the vehicle bus.")]
        ReceiveError = 0x00000104,
        [Description("ComLogicalLink/ComPrimitive Error: Protocol error encountered during handling of a ComPrimitive.")]
        ProtocolError = 0x00000105,
        /// <summary>
        /// The two Module errors, 0x106 and 0x107, sit inside the run of link and primitive errors.
        /// A range check on the value therefore cannot tell Module errors apart from the others, so
        /// test for these members by name.
        /// </summary>
        [Description("Module Error: Communication to a Module has been lost.")]
        LostCommunicationToVci = 0x00000106,
        [Description("Module Error: The Module has detected a hardware error.")]
        VciHardwareFault = 0x00000107,
        [Description("ComLogicalLink/ComPrimitive Error: A failure occurred during a protocol initialization sequence.")]
        InitializationError = 0x00000108,
        [Description("ComLogicalLink/ComPrimitive Error: A physical ComParameter was not set because of a physical ComParameter lock.")]
        ResourceLocked = 0x00000109,
    }
}
