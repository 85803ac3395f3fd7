/*
 * Lists the D-PDU API return codes as a uint enum, and each code carries a Description attribute
 * whose text can be read at run time through System.ComponentModel or reflection to give a
 * readable message. The high nibble groups the codes: 0x0x general result, 0x1x communication,
 * 0x2x construction, 0x3x resource use, 0x4x link state, 0x5x and 0x6x parameters and options,
 * 0x7x queues, 0x8x IOCTL and cable checks, 0x90 temporary ComParams, and 0xAx locking, module
 * readiness, version mismatch and pin routing.
 */
using System.ComponentModel;

/// <summary>
/// The uint backing lets a raw 32-bit result be cast straight to this type. A value that matches no
/// member still casts, but ToString then gives the number and there is no Description to look up.
/// </summary>
internal enum DpduReturnCode : uint
{
    [Description("No error for the function call.")]
    Success = 0x00,
    [Description("Function call failed (generic failure).")]
    GenericFailure = 0x01,
    [Description("Reserved by ISO 22900-2.")]
    Reserved = 0x10,
    [Description("Communication between host and MVCI protocol module failed.")]
    CommunicationFailed = 0x11,
    [Description("The D-PDU API has not yet been constructed.")]
    ApiNotConstructed = 0x20,
    [Description("A Destruct was not called before another Construct.")]
    DestructNotCalled = 0x21,
    [Description("The requested resource is in use.")]
    ResourceInUse = 0x30,
    /// <summary>
    /// The reserved and unused codes keep names of their own, so a cast of 0x10, 0x31 or 0x32 still
    /// resolves to a member with a description.
    /// </summary>
    [Description("Not used by ISO 22900-2.")]
    NotUsedFirst = 0x31,
    [Description("Not used by ISO 22900-2.")]
    NotUsedSecond = 0x32,
    [Description("The ComLogicalLink cannot be in the Offline state to perform the requested operation.")]
    LinkOffline = 0x40,
    [Description("The ComLogicalLink must be in the Communication Started state to perform the requested operation.")]
    LinkNotStarted = 0x41,
    [Description("One or more of the parameters supplied in the function are invalid.")]
    InvalidParameter = 0x50,
    /// <summary>
    /// The values jump from 0x50 to 0x61, so every value from 0x51 to 0x60 has no member.
    /// </summary>
    [Description("One of the option values in Construct call is invalid.")]
    InvalidOption = 0x61,
    [Description("IOCTL command id not supported by the implementation of D-PDU.")]
    IoctlNotSupported = 0x62,
    [Description("ComParam ID not supported by the implementation of D-PDU.")]
    ComParamNotSupported = 0x63,
    [Description("Physical ComParam cannot be changed because it is locked by another ComLogicalLink.")]
    PhysicalComParamLocked = 0x64,
    [Description("The ComLogicalLink's transmit queue is full; the ComPrimitive could not be queued.")]
    TransmitQueueFull = 0x70,
    [Description("No more event items are available to be read from the requested queue.")]
    NoEventItems = 0x71,
    [Description("The voltage value supplied in the IOCTL call is not supported by the MVCI protocol module.")]
    VoltageNotSupported = 0x80,
    [Description("The specified pin/resource are not supported by the Module for the IOCTL call.")]
    PinResourceNotSupported = 0x81,
    [Description("The cable attached to the Module is of an unknown type.")]
    CableUnknown = 0x82,
    [Description("No cable is detected by the Module.")]
    CableNotDetected = 0x83,
    [Description("The ComLogicalLink is already in the ComLogicalLinkOnline state.")]
    LinkAlreadyOnline = 0x84,
    [Description("Physical ComParams cannot be changed as a temporary ComParam.")]
    TemporaryComParam = 0x90,
    [Description("The resource is already locked.")]
    ResourceAlreadyLocked = 0xA0,
    [Description("The ComLogicalLink's resource is currently locked by another ComLogicalLink.")]
    ResourceLockedByOtherLink = 0xA1,
    [Description("The resource is already in the unlocked state.")]
    ResourceAlreadyUnlocked = 0xA2,
    [Description("The module is not in the ModuleReady state.")]
    ModuleNotReady = 0xA3,
    [Description("The API software is older than the MVCI protocol module software.")]
    ApiOlderThanModule = 0xA4,
    [Description("The MVCI protocol module software is older than the API software.")]
    ModuleOlderThanApi = 0xA5,
    [Description("The requested Pin is not routed by the supported cable.")]
    PinNotRouted = 0xA6,
}
