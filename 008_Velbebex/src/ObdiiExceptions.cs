/*
 * Exception types for OBD-II and J2534 pass-through failures. CommunicationInterfaceException and
 * ObdiiDeviceException carry fixed default messages. PassThruException extends ConnectionException
 * and keeps the PassThruError that caused it. Code should build these through
 * PassThruException.Create, which picks the subtype from the error.
 */
using System;
using Velbebex.Automotive.OBD.J2534;

internal class CommunicationInterfaceException : Exception
{
    public CommunicationInterfaceException() : base("ObdiiDevice has been disconnected.")
    {
    }

    public CommunicationInterfaceException(PassThruError error) : base($"ObdiiDevice has been disconnected. Error: {error}")
    {
    }
}

internal class PassThruException : ConnectionException
{
    public PassThruError Error { get; }

    internal static PassThruException Create(PassThruError error, string message)
    {
        // A BufferFull error becomes a MessageSendException. That type derives from
        // PassThruException and passes BufferFull as its Error, so a handler that catches
        // PassThruException still sees it with the same error code.
        return error == PassThruError.BufferFull ? new MessageSendException(message) : new PassThruException(message, error);
    }

    public PassThruException(string message, PassThruError error) : base(message)
    {
        Error = error;
    }
}

internal class MessageSendException : PassThruException
{
    public MessageSendException(string message) : base(message, PassThruError.BufferFull)
    {
    }
}

internal class ObdiiDeviceException : Exception
{
    public ObdiiDeviceException() : base("Vehicle not connected/has been disconnected from Obdii Device")
    {
    }

    public ObdiiDeviceException(string message) : base(message)
    {
    }
}

internal class ConnectionException : Exception
{
    public ConnectionException(string message) : base(message)
    {
    }
}
