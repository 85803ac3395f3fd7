/*
 * Describes a mode-1 PID request that holds a PID byte, a target CAN address, a timeout and a
 * failure counter, and supports deep copying and duplicate checks against other
 * IObdiiPidLowerRequest values.
 */
using System.Collections.Generic;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using NorleFen;

internal class ObdiiLowerPidRequest : IObdiiPidLowerRequest, IObdiiModeLowerRequest, IDeepCopy<IObdiiPidLowerRequest>, IDuplicateCheck
{
    private byte       _pid;
    /// <summary>
    /// Defaults to 150 ms unless a caller sets another value.
    /// </summary>
    private uint       _timeoutInMilliseconds = 150;
    private int        _failedResponseCount;
    private CanAddress _requestCanAddress;

    internal ObdiiLowerPidRequest(byte pid, CanAddress requestCanAddress)
    {
        Pid               = pid;
        RequestCanAddress = requestCanAddress;
    }


    public ObdiiMode TestMode => ObdiiMode.Mode1;

    public byte Pid {
        get { return _pid; }
        set { _pid = value; }
    }

    public uint TimeoutInMilliseconds {
        get { return _timeoutInMilliseconds; }
        set { _timeoutInMilliseconds = value; }
    }

    public int FailedResponseCount {
        get { return _failedResponseCount; }
        set { _failedResponseCount = value; }
    }

    public CanAddress RequestCanAddress {
        get { return _requestCanAddress; }
        set { _requestCanAddress = value; }
    }

    public void InterpretRawResponseData(byte[] response)
    {
    }

    public bool ValidateResponse(List<byte> response)
    {
        // Any response with at least one byte counts as valid; its content is not examined.
        return response.Count > 0;
    }

    public IObdiiPidLowerRequest DeepCopy()
    {
        // The CAN address is cloned so the copy and the original can be changed independently; the
        // timeout and failure count are carried over as they are.
        return new ObdiiLowerPidRequest(Pid, RequestCanAddress.DeepClone())
        {
            TimeoutInMilliseconds = TimeoutInMilliseconds,
            FailedResponseCount   = FailedResponseCount
        };
    }

    public bool IsDuplicate(IObdiiPidLowerRequest other)
    {
        var otherRequest = other as ObdiiLowerPidRequest;

        // Only another ObdiiLowerPidRequest with the same PID and an address equal under the ==
        // operator on CanAddress counts as a duplicate; other implementations never match.
        return otherRequest != null &&
               otherRequest.Pid == Pid &&
               otherRequest.RequestCanAddress == RequestCanAddress;
    }
}
