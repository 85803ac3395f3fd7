/*
 * Implements the same pass-thru API as PassThruApi, but drives a registered COM object through
 * late-bound InvokeMember calls instead of loading a native library. Each delegate property
 * returns a private method that packs its arguments into an object array and marks by-reference
 * slots with a ParameterModifier so the COM call can write them back. The method then invokes the
 * COM method of matching name and copies the written-back values into the caller's out, ref or
 * array arguments. Messages and SConfig entries cross the boundary as XML strings made by ToXml
 * and parsed back with FromXml.
 */
namespace Velbebex.Automotive.OBD.J2534 {
  using System;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Text;

  public sealed class PassThruApiCom32 : IPassThruApi {
    /// <summary>
    /// Resolved once in the constructor; every InvokeMember call goes through this type against
    /// _comObject.
    /// </summary>
    readonly Type _comType;
    readonly object _comObject;
    private bool _disposed;
    private readonly string _name;
    /// <summary>
    /// Late-binding flags that call a public instance method by name.
    /// </summary>
    const System.Reflection.BindingFlags BindingFlags = System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

    public PassThruApiCom32(string name) {
      _name = name;
      // Looks up the COM class registered under this CLSID. A null result means the class is not
      // registered on this machine, and this is reported as a COMException before any instance is
      // created.
      _comType = System.Type.GetTypeFromCLSID(new Guid("18997C68-5DD7-4CC8-8617-A96F7193E3ED"));
      if (_comType == null) {
        throw new System.Runtime.InteropServices.COMException("COM Type was not registered.");
      }

      _comObject = System.Activator.CreateInstance(_comType);
    }

    ~PassThruApiCom32() {
      Dispose(false);
    }

    public string Name => _name;

    /// <summary>
    /// Method group conversions: each property returns a new delegate over the private method with
    /// the matching signature, so callers use the same delegate types as with the native loader.
    /// </summary>
    public PassThruDelegates.PassThruReadVersion GetVersion => ReadVersion;
    public PassThruDelegates.PassThruOpen Open => OpenDevice;
    public PassThruDelegates.PassThruClose Close => CloseDevice;
    public PassThruDelegates.PassThruConnect Connect => ConnectDevice;
    public PassThruDelegates.PassThruDisconnect Disconnect => DisconnectDevice;
    public PassThruDelegates.PassThruStartMsgFilter StartMsgFilter => StartComMsgFilter;
    public PassThruDelegates.PassThruStartMsgFilter_2 StartMsgFilter2 => StartMsgFilter2_;
    public PassThruDelegates.PassThruStopMsgFilter StopMsgFilter => StopMessageFilter;
    public PassThruDelegates.PassThruWriteMsgs WriteMsgs => WriteMessages;
    public PassThruDelegates.PassThruReadMsgs ReadMsgs => ReadMessages;
    public PassThruDelegates.PassThruIoctl Ioctl => ErrIoctl;
    public PassThruDelegates.PassThruIoctl_uint IoctlUint => IoctlUint_;
    public PassThruDelegates.PassThruIoctl_intPtr IoctlIntPtr => IoctlIntPtr_;
    public PassThruDelegates.PassThruIoctl_msg IoctlMsg => IoctlMsg_;
    public PassThruDelegates.PassThruIoctl_sconfig IoctlSCfg => IoctlSConfig;

    #region Methods

    public string GetLastError() {
      return (string)_comType.InvokeMember("GetLastError", BindingFlags, null, _comObject, null);
    }

    /// <summary>
    /// Loading is done by the COM object; the result is the boolean its Load method returns.
    /// </summary>
    public bool Load(string fileName) {
      return (bool)_comType.InvokeMember("Load", BindingFlags, null, _comObject, new object[] { fileName });
    }
    #endregion

    #region IDisposable

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
    #region Private functions

    /// <summary>
    /// Guarded by _disposed so it runs once. IDisposable is honoured only on the explicit Dispose
    /// path, while the runtime callable wrapper is released on both paths when the object is a COM
    /// object.
    /// </summary>
    void Dispose(bool disposing) {
      if (_disposed) {
        return;
      }

      _disposed = true;

      // The tasks to do when called from Dispose only.
      if (disposing) {
        (_comObject as IDisposable)?.Dispose();
      }

      // The tasks are done in both cases.
      if (Marshal.IsComObject(_comObject)) {
        Marshal.ReleaseComObject(_comObject);
      }
    }

    PassThruError ReadVersion(uint deviceID, StringBuilder firmwareVersion, StringBuilder dllVersion, StringBuilder apiVersion) {
      // Slot 1 starts as an empty string array and is marked by-ref. After the call, indices 0, 1
      // and 2 of the returned array are read as firmware, DLL and API version in that order.
      object[] p = { deviceID, new string[0] };
      var modifiers = new System.Reflection.ParameterModifier(p.Length);
      modifiers[1] = true;

      var ret = (PassThruError)_comType.InvokeMember("GetVersion", BindingFlags, null, _comObject, p, new[] { modifiers }, null, null);
       
      var result = (string[])p[1];
      firmwareVersion.Append(result[0]);
      dllVersion.Append(result[1]);
      apiVersion.Append(result[2]);

      return ret;
    }

    PassThruError OpenDevice(string name, out uint productID) {
      // The null slot receives the product ID. It is unboxed to uint after the call, so the COM
      // method must fill it with a uint.
      object[] p = { name, null };

      var modifiers = new System.Reflection.ParameterModifier(p.Length);
      modifiers[1] = true;

      var ret = (PassThruError)_comType.InvokeMember("Open", BindingFlags, null, _comObject, p, new[] { modifiers }, null, null);

      productID = (uint)p[1];
      return ret;
    }

    PassThruError CloseDevice(uint deviceId) {
      
      return (PassThruError)_comType.InvokeMember("Close", BindingFlags, null, _comObject, new object[] { deviceId });
    }

    PassThruError ConnectDevice(uint deviceId, uint protocolId, uint flags, uint baudRate, out uint channelId) {
      // Only the last slot is by-ref; it carries the new channel ID back.
      object[] p = { deviceId, protocolId, flags, baudRate, null };

      var modifiers = new System.Reflection.ParameterModifier(p.Length);
      modifiers[4] = true;

      var ret = (PassThruError)_comType.InvokeMember("Connect", BindingFlags, null, _comObject, p, new[] { modifiers }, null, null);

      channelId = (uint)p[4];
      return ret;
    }

    PassThruError DisconnectDevice(uint channelId) {
      
      return (PassThruError)_comType.InvokeMember("Disconnect", BindingFlags, null, _comObject, new object[] { channelId });
    }

    /// <summary>
    /// All three messages are serialized to XML and passed by reference, and the out filter ID uses
    /// slot 5. After the call the filter ID is unboxed from slot 5, and the ref messages are
    /// reassigned by FromXml from the local XML strings.
    /// </summary>
    PassThruError StartComMsgFilter(uint channelId, FilterType type, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, ref PassThruMessage flowControlMsg, out uint msgFilterId) {
      var blockStrings = maskMsg.ToXml();
      var mask = patternMsg.ToXml();
      var flowControl = flowControlMsg.ToXml();
      var parameters = new object[] { channelId, type, blockStrings, mask, flowControl, null };
      var mods = new System.Reflection.ParameterModifier(parameters.Length);
      mods[2] = mods[3] = mods[4] = mods[5] = true;

      var result = (PassThruError)_comType.InvokeMember("StartMsgFilter", BindingFlags, null, _comObject, parameters, new[] { mods }, null, null);

      msgFilterId = (uint)parameters[5];
      maskMsg = PassThruMessage.FromXml(blockStrings);
      patternMsg = PassThruMessage.FromXml(mask);
      flowControlMsg = PassThruMessage.FromXml(flowControl);

      return result;
    }

    /// <summary>
    /// Variant without a flow-control message: any non-zero pointer is rejected with
    /// ArgumentException before anything is sent, and the filter ID comes back in slot 4.
    /// </summary>
    PassThruError StartMsgFilter2_(uint channelId, FilterType type, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, IntPtr flowControlMsg, out uint msgFilterId) {
      if (flowControlMsg != IntPtr.Zero) {
        throw new ArgumentException("Flow control message is reserved in this implementation. Only IntPtr.Zero is valid.");
      }

      var blockStrings = maskMsg.ToXml();
      var mask = patternMsg.ToXml();
      var parameters = new object[] { channelId, type, blockStrings, mask, null };
      var mods = new System.Reflection.ParameterModifier(parameters.Length);
      mods[2] = mods[3] = mods[4] = true;

      var result = (PassThruError)_comType.InvokeMember("StartMsgFilter2", BindingFlags, null, _comObject, parameters, new[] { mods }, null, null);

      msgFilterId = (uint)parameters[4];
      maskMsg = PassThruMessage.FromXml(blockStrings);
      patternMsg = PassThruMessage.FromXml(mask);

      return result;
    }

    PassThruError StopMessageFilter(uint channelId, uint filterId) {
      
      return (PassThruError)_comType.InvokeMember("StopMsgFilter", BindingFlags, null, _comObject, new object[] { channelId, filterId });
    }

    /// <summary>
    /// numMsgs goes in as the count to send and comes back from slot 2 as the count the COM side
    /// reports. The returned strings are parsed, and the first numMsgs of them are copied over
    /// msgs. For example, with four messages and a reported count of 2, only msgs[0] and msgs[1]
    /// are replaced.
    /// </summary>
    PassThruError WriteMessages(uint channelId, PassThruMessage[] msgs, ref uint numMsgs, uint timeout) {
      var messageStrings = msgs.Select(m => m.ToXml()).ToArray();
      var parameters = new object[] { channelId, messageStrings, numMsgs, timeout };
      var mods = new System.Reflection.ParameterModifier(parameters.Length);
      mods[1] = mods[2] = true;
      var ret = (PassThruError)_comType.InvokeMember("WriteMsgs", BindingFlags, null, _comObject, parameters, new[] { mods }, null, null);

      numMsgs = (uint)parameters[2];
      Array.Copy(((string[])parameters[1]).Select(PassThruMessage.FromXml).ToArray(), msgs, numMsgs);
      return ret;
    }

    /// <summary>
    /// Works like WriteMessages: msgs is serialized so the COM side gets one slot per entry. After
    /// the call the first numMsgs parsed messages overwrite it, and the remaining entries are left
    /// as they were.
    /// </summary>
    PassThruError ReadMessages(uint channelId, PassThruMessage[] msgs, ref uint numMsgs, uint timeout) {
      var messageStrings = msgs.Select(m => m.ToXml()).ToArray();
      var parameters = new object[] { channelId, messageStrings, numMsgs, timeout };
      var mods = new System.Reflection.ParameterModifier(parameters.Length);
      mods[1] = mods[2] = true;
      var ret = (PassThruError)_comType.InvokeMember("ReadMsgs", BindingFlags, null, _comObject, parameters, new[] { mods }, null, null);
      
      numMsgs = (uint)parameters[2];
      Array.Copy(((string[])parameters[1]).Select(PassThruMessage.FromXml).ToArray(),  msgs, numMsgs);

      return ret;
    }

    PassThruError ErrIoctl(uint channelId, IoCtlId ioctlId, byte[] input, byte[] output) {
      // Null buffers are replaced by empty arrays, so each slot of the argument array always holds
      // an array.
      if (output == null) output = new byte[] { };
      if (input == null) input = new byte[] { };

      var p = new object[] { channelId, ioctlId, input, output };
      var modifiers = new System.Reflection.ParameterModifier(p.Length);
      modifiers[3] = true;

      var error = (PassThruError)_comType.InvokeMember("Ioctl", BindingFlags, null, _comObject, p, new[] { modifiers }, null, null);

      var result = (byte[])p[3];
      // Copies only what fits in both arrays, so a 6-byte result into a 4-byte output copies 4
      // bytes. When the caller passed null, the result is copied into the local empty array and
      // the caller sees nothing.
      Array.Copy(result, output, Math.Min(result.Length, output.Length));
      return error;
    }

    /// <summary>
    /// Only the uint output is supported: the input pointer must be IntPtr.Zero, and the value
    /// comes back in slot 2 from the COM method IoctlIntUint.
    /// </summary>
    PassThruError IoctlUint_(uint channelId, IoCtlId ioctlId, IntPtr input, out uint output) {
      if (input != IntPtr.Zero) {
        throw new ArgumentException("Parameter is reserved in this implementation. Only IntPtr.Zero is valid.");
      }

      var p = new object[] { channelId, ioctlId, null };
      var modifiers = new System.Reflection.ParameterModifier(p.Length);
      modifiers[2] = true;

      var error = (PassThruError)_comType.InvokeMember("IoctlIntUint", BindingFlags, null, _comObject, p, new[] { modifiers }, null, null);

      output = (uint)p[2];
      return error;
    }

    /// <summary>
    /// Both pointers must be IntPtr.Zero; only the channel and IOCTL ID are forwarded.
    /// </summary>
    PassThruError IoctlIntPtr_(uint channelId, IoCtlId ioctlId, IntPtr input, IntPtr output) {
      if (input != IntPtr.Zero || output != IntPtr.Zero) {
        throw new ArgumentException("Parameter is reserved in this implementation. Only IntPtr.Zero is valid.");
      }

      return (PassThruError)_comType.InvokeMember("IoctlIntPtr", BindingFlags, null, _comObject, new object[] { channelId, ioctlId });
    }

    /// <summary>
    /// Both messages are serialized and passed by reference. Afterwards both are rebuilt from the
    /// strings the COM call left in slots 2 and 3.
    /// </summary>
    PassThruError IoctlMsg_(uint channelId, IoCtlId ioctlId, ref PassThruMessage input, ref PassThruMessage output) {
      var inputString = input.ToXml();
      var outputString = output.ToXml();
      var p = new object[] { channelId, ioctlId, inputString, outputString };
      var mods = new System.Reflection.ParameterModifier(p.Length);
      mods[2] = mods[3] = true;

      var ret = (PassThruError)_comType.InvokeMember("IoctlMsg", BindingFlags, null, _comObject, p, new[] { mods }, null, null);

      input = PassThruMessage.FromXml((string)p[2]);
      output = PassThruMessage.FromXml((string)p[3]);
      return ret;
    }

    /// <summary>
    /// Both SConfig arrays are serialized to XML. After the call they are refilled from the string
    /// arrays the bridge returns, up to their own lengths.
    /// </summary>
    PassThruError IoctlSConfig(uint channelId, IoCtlId ioctlId, SConfig[] input, SConfig[] output) {
      var inputStrings = input.Select(m => m.ToXml()).ToArray();
      var outputStrings = output.Select(m => m.ToXml()).ToArray();
      var p = new object[] { channelId, ioctlId, inputStrings, outputStrings };
      var mods = new System.Reflection.ParameterModifier(p.Length);
      mods[2] = mods[3] = true;

      var ret = (PassThruError)_comType.InvokeMember("IoctlSCfg", BindingFlags, null, _comObject, p, new[] { mods }, null, null);

      var inputResult = (string[])p[2];
      var outputResult = (string[])p[3];
      // With three input entries and two returned strings, only input[0] and input[1] are
      // replaced, and any returned strings beyond the array's length are dropped.
      Array.Copy(inputResult.Select(SConfig.FromXml).ToArray(), input, Math.Min(inputResult.Length, input.Length));
      Array.Copy(outputResult.Select(SConfig.FromXml).ToArray(), output, Math.Min(outputResult.Length, output.Length));

      return ret;
    }
    #endregion
  }
}
