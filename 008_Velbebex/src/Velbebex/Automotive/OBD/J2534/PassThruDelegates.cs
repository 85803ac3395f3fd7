/*
 * Declares the delegate signatures of the J2534 pass-thru functions that both API implementations
 * hand out. PassThruApi binds each one to the native export named by the part of the type name
 * before any underscore. Suffixed types such as _uint, _msg or _2 are therefore other parameter
 * shapes of one export. PassThruApiCom32 supplies managed methods with the same signatures.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Velbebex.Automotive.OBD.J2534
{
    public class PassThruDelegates
    {
        #region Delegates

        public delegate PassThruError PassThruClose(uint deviceID);

        public delegate PassThruError PassThruConnect(uint deviceID, uint protocolId, uint flags, uint baudRate, out uint channelId);

        public delegate PassThruError PassThruDisconnect(uint channelID);

        /// <summary>
        /// The caller supplies the buffer and its capacity; PassThruApi passes a StringBuilder of
        /// 1024 characters.
        /// </summary>
        public delegate PassThruError PassThruGetLastError(StringBuilder sb);

        /// <summary>
        /// Byte arrays go through SafeArrayMarshaler. The output is marked In/Out, so data written
        /// by the callee is copied back into the caller's array.
        /// </summary>
        public delegate PassThruError PassThruIoctl(uint channelId, IoCtlId ioctlId,
        [MarshalAs(UnmanagedType.CustomMarshaler,MarshalTypeRef = typeof(SafeArrayMarshaler))]byte[] pInput, 
        [In][Out]
        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler))]byte[]pOutput);

        public delegate PassThruError PassThruIoctl_intPtr(uint channelId, IoCtlId ioctlId, IntPtr inParam, IntPtr outParam);

        public delegate PassThruError PassThruIoctl_msg(uint channelId, IoCtlId ioctlId, ref PassThruMessage inmsg, ref PassThruMessage outmsg);

        public delegate PassThruError PassThruIoctl_sconfig(uint channelId, IoCtlId ioctlId,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SConfigArrayMarshaler))] SConfig[] pInput,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SConfigArrayMarshaler))] SConfig[] pOutput);

        public delegate PassThruError PassThruIoctl_uint(uint channelId, IoCtlId ioctlId, IntPtr inParam, out uint outParam);

        public delegate PassThruError PassThruOpen(string name, out uint productID);

        /// <summary>
        /// [In][Out] copies the message array both ways, and numMsgs carries the buffer size in and
        /// the number of messages read out.
        /// </summary>
        public delegate PassThruError PassThruReadMsgs(uint channelID, [Out][In]PassThruMessage[] pMsg, ref uint numMsgs, uint timeout);

        public delegate PassThruError PassThruReadVersion(uint deviceID, StringBuilder firmwareVersion, StringBuilder dllVersion, StringBuilder apiVersion);

        public delegate PassThruError PassThruStartMsgFilter(uint channelID, FilterType filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, ref PassThruMessage flowControlMsg, out uint msgId);

        /// <summary>
        /// The flow-control message is an IntPtr, so a null pointer can be passed where the filter
        /// needs no flow-control message.
        /// </summary>
        public delegate PassThruError PassThruStartMsgFilter_2(uint channelID, FilterType filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, IntPtr flowControlMsg, out uint msgId);

        public delegate PassThruError PassThruStopMsgFilter(uint channelId, uint filterId);

        public delegate PassThruError PassThruWriteMsgs(uint channelID, [Out][In]PassThruMessage[] txMsg, ref uint numMsgs, uint timeout);
        #endregion
    }
}
