/*
 * Holds one open J2534 channel and provides the sending, receiving and filter bookkeeping shared
 * by the protocol subclasses. Subclasses supply the protocol id, the request layout and response
 * parsing. SendPidRequest ties these together: it builds a request, sends it through the throttle,
 * and reads messages until one matches the requested mode and PID. Filters that subclasses start
 * are recorded so ClearFilters and Dispose can stop them before the channel is disconnected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velbebex.Automotive.OBD.Commands;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public abstract class J2534Protocol : IDisposable
    {
        /// <summary>
        /// Paces every write in InternalSendMessage; a default instance is created when the
        /// constructor receives null.
        /// </summary>
        private readonly J2534MessageSendingThrottle _messageSendingThrottle;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool _disposed;

        protected J2534Protocol(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle)
        {
            Api = api;
            ChannelId = channelId;
            _messageSendingThrottle = messageSendingThrottle ?? new J2534MessageSendingThrottle(40d);
        }

        public abstract ObdiiProtocol ObdiiProtocol { get; }

        protected abstract uint ProtocolId { get; }

        /// <summary>
        /// Holds only filters started through this object; GetActiveMessageFilters returns a copy,
        /// so callers cannot change this list.
        /// </summary>
        protected List<ActiveJ2534MessageFilter> ActiveMessageFilters { get; } = new List<ActiveJ2534MessageFilter>();

        /// <summary>
        /// Resolved through ProtocolRegistry, which throws for an ObdiiProtocol value it does not
        /// list.
        /// </summary>
        public string Name
        {
            get
            {
                return ProtocolRegistry.GetProtocolName(ObdiiProtocol);
            }
        }

        protected IPassThruApi Api { get; }

        /// <summary>
        /// Set to 0 once the channel is disconnected in Dispose.
        /// </summary>
        protected uint ChannelId { get; set; }

        internal abstract byte[] GetObdiiPidResponse(PassThruMessage rxMsg);

        internal abstract PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte mode, byte pid, bool allowPidRedirection);

        /// <summary>
        /// Reads up to 30 pending messages, waiting up to 300 ms, and discards them. It then asks
        /// the device to clear its receive buffer. Errors from both calls are ignored.
        /// </summary>
        public void ClearIncomingMessageQueue()
        {
            var messages = new PassThruMessage[30];
            for (int index = 0; index < messages.Length; index++)
            {
                messages[index] = new PassThruMessage(ProtocolId);
            }
            uint messageCount = (uint)messages.Length;
            Api.ReadMsgs(ChannelId, messages, ref messageCount, 300);
            Api.Ioctl(ChannelId, IoCtlId.ClearRxBuffer, null, null);
        }

        public string GetLastErrorMessageFromApi()
        {
            return Api.GetLastError();
        }

        public List<ActiveJ2534MessageFilter> GetActiveMessageFilters()
        {
            return new List<ActiveJ2534MessageFilter>(ActiveMessageFilters);
        }

        /// <summary>
        /// Always clears the receive queue first and returns a reader for the reply.
        /// </summary>
        public J2534MessageReader SendMessage(PassThruMessage messageForTransmission, uint sendRequestTimeoutInMs,
            uint receiveResponseTimeoutInMs, bool logCommunications)
        {
            return InternalSendMessage(messageForTransmission, sendRequestTimeoutInMs, receiveResponseTimeoutInMs,
                logCommunications, true, true);
        }

        /// <summary>
        /// Send-only variant: no reader is created and the receive timeout passed on is 0.
        /// </summary>
        public void SendMessage(PassThruMessage messageForTransmission, uint sendRequestTimeoutInMs, bool logCommunications,
            bool clearIncomingMessageQueueBeforeSending)
        {
            InternalSendMessage(messageForTransmission, sendRequestTimeoutInMs, 0, logCommunications,
                clearIncomingMessageQueueBeforeSending, false);
        }

        public J2534MessageReader GetMessageReader(uint receiveResponseTimeoutInMs, bool logCommunications)
        {
            return new J2534MessageReader(receiveResponseTimeoutInMs, Api, ChannelId, ProtocolId, logCommunications);
        }

        /// <summary>
        /// Polls once with a zero timeout. Timeout and BufferEmpty mean nothing was there, while
        /// other errors go through CheckApiMessagingResponse, which may throw. A message is
        /// returned only when exactly one was read.
        /// </summary>
        public PassThruMessage? ReadIncomingMessageButDoNotWait(bool logCommunications)
        {
            var messages = new PassThruMessage[] { new PassThruMessage(ProtocolId) };
            uint messageCount = (uint)messages.Length;
            PassThruError error = Api.ReadMsgs(ChannelId, messages, ref messageCount, 0);
            bool messageReceived = messageCount == 1;
            if (messageReceived && logCommunications)
            {
                TraceLog.LogRxMessages(messages, error);
            }
            switch (error)
            {
                case PassThruError.NoError:
                case PassThruError.Timeout:
                case PassThruError.BufferEmpty:
                    break;

                default:
                    CheckApiMessagingResponse(error, messageCount);
                    break;
            }
            if (messageReceived)
            {
                return messages[0];
            }
            return null;
        }

        public byte[] SendPidRequest(IObdiiPidLowerRequest pidRequest, uint timeout, bool logCommunications, bool clearMessagesFromReceiveQueueBeforeSending)
        {
            // Null is returned when no request message can be built or when no reply matches
            // before the reader gives up. The configured PID redirections always apply.
            byte[] response = null;
            // The context carries the requested mode and PID so that replies can be matched
            // against them later.
            MessageContext messageContext = GetObdiiPidRequestMessageForTransmissionWithRedirectionDetails(
                (byte)pidRequest.TestMode, pidRequest.Pid, true, null);
            if (messageContext != null)
            {
                PassThruMessage message = messageContext.Message;
                J2534MessageReader messageReader = InternalSendMessage(message, timeout, timeout, logCommunications,
                    clearMessagesFromReceiveQueueBeforeSending, true);
                response = ReadPidRequestResponses(messageReader, messageContext);
            }
            return response;
        }

        /// <summary>
        /// The base versions return null; only overriding subclasses can produce a value.
        /// </summary>
        public virtual string AcquireVin()
        {
            return null;
        }

        public virtual string AcquireValvivelPinViaUds()
        {
            return null;
        }

        public virtual string AcquireValvivelPinViaKwp2000()
        {
            return null;
        }

        /// <summary>
        /// The driver is asked to stop the filter even if this object never recorded it; the return
        /// value only says whether it was in the list.
        /// </summary>
        public bool RemoveFilterById(uint filterId)
        {
            Api.StopMsgFilter(ChannelId, filterId);
            int index = ActiveMessageFilters.FindIndex(filter => filter.FilterId == filterId);
            bool found = index >= 0;
            if (found)
            {
                ActiveMessageFilters.RemoveAt(index);
            }
            return found;
        }

        public void ClearFilters()
        {
            Trace.WriteLine("J2534Protocol.ClearFilters");
            // Stops each recorded filter from the end of the list. It then clears every filter on
            // the device channel and drains the queue, so filters started elsewhere on this
            // channel are removed too.
            while (ActiveMessageFilters.Count > 0)
            {
                int index = ActiveMessageFilters.Count - 1;
                ActiveJ2534MessageFilter filter = ActiveMessageFilters[index];
                ActiveMessageFilters.RemoveAt(index);
                Api.StopMsgFilter(ChannelId, filter.FilterId);
            }
            Api.IoctlIntPtr(ChannelId, IoCtlId.ClearMsgFilters, IntPtr.Zero, IntPtr.Zero);
            ClearIncomingMessageQueue();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// For the API whose name is checked here, a Failed error with one message counted throws
        /// at once, and other errors go to ThrowOnError only when no message was counted. For every
        /// other API, ThrowOnError sees the error first, and a zero count then throws a
        /// PassThruException carrying the last error text.
        /// </summary>
        internal static void CheckApiMessagingResponse(IPassThruApi api, PassThruError error, uint messageCount)
        {
            if (api.Name == "MDI")
            {
                if (error == PassThruError.Failed && messageCount == 1)
                {
                    throw new PassThruException("Failed to write to device. " + api.GetLastError(), error);
                }
                if (messageCount == 0)
                {
                    PassThruApi.ThrowOnError(error);
                }
            }
            else
            {
                PassThruApi.ThrowOnError(error);
                if (messageCount == 0)
                {
                    string message = "PassThruApi error reported. " + api.GetLastError();
                    throw PassThruException.Create(error, message);
                }
            }
        }

        /// <summary>
        /// Default layout puts the reply service at index 4 and the PID at index 5, one byte later
        /// than the J1850 and ISO 9141 overrides. 0x40 is masked off so reply 0x41 matches mode
        /// 0x01, and messages with ExtraDataIndex 0 never match.
        /// </summary>
        internal virtual bool ResponseMatchesServiceNumberAndPid(ObdiiMode mode, byte pid, PassThruMessage receivedMessage)
        {
            if (receivedMessage.ExtraDataIndex != 0)
            {
                if ((receivedMessage.Data[4] & ~0x40) == (byte)mode)
                {
                    return receivedMessage.Data[5] == pid;
                }
            }
            return false;
        }

        internal J2534MessageReader InternalSendMessage(PassThruMessage messageForTransmission, uint sendRequestTimeoutInMs,
            uint receiveResponseTimeoutInMs, bool logCommunications, bool clearIncomingMessageQueueBeforeSending,
            bool obtainMessageReader)
        {
            // Clearing first keeps stale replies to an earlier request from being matched to this
            // one.
            if (clearIncomingMessageQueueBeforeSending)
            {
                ClearIncomingMessageQueue();
            }
            var messages = new PassThruMessage[] { messageForTransmission };
            uint messageCount = (uint)messages.Length;
            // The throttle sleeps and records before the write, so a failed write still counts
            // toward the sending rate.
            _messageSendingThrottle.SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate();
            _messageSendingThrottle.RecordMessageSendingTime();
            PassThruError error = Api.WriteMsgs(ChannelId, messages, ref messageCount, sendRequestTimeoutInMs);
            if (logCommunications)
            {
                // Logged before the result is checked, so failed writes are logged as well.
                TraceLog.LogTxBytes(messages[0].Data, messages[0].DataSize);
            }
            // May throw, in which case no reader is created.
            CheckApiMessagingResponse(error, messageCount);
            J2534MessageReader messageReader = null;
            if (obtainMessageReader)
            {
                messageReader = GetMessageReader(receiveResponseTimeoutInMs, logCommunications);
            }
            return messageReader;
        }

        /// <summary>
        /// The CanIdPair here stores the service number as SourceId and the PID as DestinationId.
        /// GetResponseBytesIfResponseMatchesTransmittedRequest reads them back from
        /// ResponseAddresses. Returns null when the subclass builds no message.
        /// </summary>
        internal virtual MessageContext GetObdiiPidRequestMessageForTransmissionWithRedirectionDetails(byte serviceNumber,
            byte pid, bool allowPidRedirection, Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanAddress broadcastAddress = null)
        {
            MessageContext messageContext = null;
            PassThruMessage? message = GetObdiiPidRequestMessageForTransmission(serviceNumber, pid, allowPidRedirection);
            if (message.HasValue)
            {
                var addresses = new CanIdPair(serviceNumber, pid);
                var addressing = new AddressingContext(false, addresses, addresses);
                messageContext = new MessageContext(message.Value, addressing);
            }
            return messageContext;
        }

        protected void ClearOutgoingMessageQueue()
        {
            Api.Ioctl(ChannelId, IoCtlId.ClearTxBuffer, null, null);
        }

        /// <summary>
        /// Stops filters and drains the queue before disconnecting. _disposed is set first so
        /// repeated calls return at once, and nothing is released when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (disposing)
            {
                ClearFilters();
                Trace.WriteLine("J2534Protocol: Api.Disconnect");
                Api.Disconnect(ChannelId);
                ChannelId = 0;
            }
        }

        /// <summary>
        /// Under physical addressing, rewrites bytes 4 and 5 with the reply service (0x40 |
        /// SourceId) and DestinationId from the flow-control addresses. For example SourceId 0x01
        /// and DestinationId 0x0C write 0x41 and 0x0C.
        /// </summary>
        private static void RevertAnyPidRedirectionInPidResponseMessage(PassThruMessage message, AddressingContext redirectionDetails)
        {
            if (redirectionDetails.IsPhysicalAddressing)
            {
                CanIdPair addresses = redirectionDetails.FlowControlAddresses;
                int serviceNumber = 0x40 | addresses.SourceId;
                int pid = addresses.DestinationId;
                message.Data[4] = (byte)serviceNumber;
                message.Data[5] = (byte)pid;
            }
        }

        private void CheckApiMessagingResponse(PassThruError error, uint messageCount)
        {
            CheckApiMessagingResponse(Api, error, messageCount);
        }

        private byte[] ReadPidRequestResponses(J2534MessageReader messageReader, MessageContext messageAndRedirectionDetails)
        {
            // Keeps reading until the reader returns nothing, skipping replies for other modes or
            // PIDs; the first matching reply wins.
            while (true)
            {
                PassThruMessage? receivedMessage = messageReader.ReadMessage();
                if (!receivedMessage.HasValue)
                {
                    break;
                }
                byte[] response = GetResponseBytesIfResponseMatchesTransmittedRequest(messageAndRedirectionDetails, receivedMessage.Value);
                if (response != null)
                {
                    return response;
                }
            }
            return null;
        }

        private byte[] GetResponseBytesIfResponseMatchesTransmittedRequest(MessageContext transmittedRequestMessage,
            PassThruMessage receivedMessage)
        {
            byte[] response = null;
            AddressingContext addressing = transmittedRequestMessage.Addressing;
            // Mode and PID come back out of the response addresses stored when the request was
            // built.
            var mode = (ObdiiMode)(byte)addressing.ResponseAddresses.SourceId;
            int pid = addressing.ResponseAddresses.DestinationId;
            if (ResponseMatchesServiceNumberAndPid(mode, (byte)pid, receivedMessage))
            {
                RevertAnyPidRedirectionInPidResponseMessage(receivedMessage, addressing);
                response = GetObdiiPidResponse(receivedMessage);
            }
            return response;
        }
    }
}
