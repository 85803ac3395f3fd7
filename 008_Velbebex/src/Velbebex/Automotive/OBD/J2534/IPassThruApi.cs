using System;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// The API for using any J2534 vehicle communication protocol
    /// Reference: http://www.sae-j2534.org/files/SAE-J2534-Spec_20150907.pdf
    /// </summary>
    public interface IPassThruApi : IDisposable
    {
        /// <summary>
        /// Gets the name of the API
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns the version of all the software
        /// </summary>
        PassThruDelegates.PassThruReadVersion GetVersion { get; }

        /// <summary>
        /// Opens a communication with a PassThru device and returns a device identifier.
        /// </summary>
        PassThruDelegates.PassThruOpen Open { get; }

        /// <summary>
        /// Closes a communication with a PassThru device.
        /// </summary>
        PassThruDelegates.PassThruClose Close { get; }

        /// <summary>
        /// Creates a connection for a particular protocol channel, sets the communications parameters to default values, and returns a channel identifier.
        /// </summary>
        PassThruDelegates.PassThruConnect Connect { get; }

        /// <summary>
        /// Closes a logical connection for a particular protocol.
        /// </summary>
        PassThruDelegates.PassThruDisconnect Disconnect { get; }

        /// <summary>
        /// Configures a filter for incoming messages from receive buffer.
        /// </summary>
        PassThruDelegates.PassThruStartMsgFilter StartMsgFilter { get; }

        /// <summary>
        /// Configures a filter for incoming messages from receive buffer.
        /// </summary>
        PassThruDelegates.PassThruStartMsgFilter_2 StartMsgFilter2 { get; }

        /// <summary>
        /// Stops a the message filter from receiving incoming messages.
        /// </summary>
        PassThruDelegates.PassThruStopMsgFilter StopMsgFilter { get; }

        /// <summary>
        /// Sends messages to a protocol channel.
        /// </summary>
        PassThruDelegates.PassThruWriteMsgs WriteMsgs { get; }

        /// <summary>
        /// Reads messages from the receive buffer of a protocol channel.
        /// </summary>
        PassThruDelegates.PassThruReadMsgs ReadMsgs { get; }

        /// <summary>
        /// I/O Control method that is used for any command
        /// </summary>
        PassThruDelegates.PassThruIoctl Ioctl { get; }

        /// <summary>
        /// I/O Control method that is used to get a uint
        /// </summary>
        PassThruDelegates.PassThruIoctl_uint IoctlUint { get; }

        /// <summary>
        /// I/O Control method that is used to get a int
        /// </summary>
        PassThruDelegates.PassThruIoctl_intPtr IoctlIntPtr { get; }

        /// <summary>
        /// I/O Control method that is used to get a J2534 Message
        /// </summary>
        PassThruDelegates.PassThruIoctl_msg IoctlMsg { get; }

        /// <summary>
        /// I/O Control method that is used to get config
        /// </summary>
        PassThruDelegates.PassThruIoctl_sconfig IoctlSCfg { get; }

        /// <summary>
        /// fileName names the J2534 library whose exported functions back the delegate members
        /// above. Check the result before calling any of them.
        /// </summary>
        bool Load(string fileName);

        /// <summary>
        /// This is the text of the last failure. PassThruError.Failed carries no detail of its own,
        /// so read this after a Failed result.
        /// </summary>
        string GetLastError();
    }
}
