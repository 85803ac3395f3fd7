/*
 * Records, for each detected ECU, which UDS data identifiers are known to be supported or
 * unsupported. It fills this table by querying support-checking DIDs, which are multiples of 0x20
 * from 0xF400; each response carries a four-byte bitmap covering the next 32 DIDs. A batch call
 * clears the J2534 filters, then starts one filter per ECU until the interface's limit, removing
 * those ECUs from the caller's list. It then steps through the support-checking DIDs up to a given
 * limit, sends requests, collects responses and records the bits. Finally it clears the filters
 * again. PidSupportDetector gets this object and repeats batches until every ECU is covered.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Velbebex.Automotive.OBD.J2534.WwhObd
{
    public class WwhObdSupportedDids
    {
        public const int FirstSupportCheckingDid = 0xF400; //Check if DIDs F401 to F41F are supported.
        public const int LastSupportCheckingDid = 0xF8E0; //Last of the DIDs for checking if other DIDs are supported.

        public const int FirstPidSupportCheckingDid = 0xF400; //Check if DIDs F401 to F41F are supported.
        public const int LastPidSupportCheckingDid = 0xF5E0; // Last of the DIDs that will be used for checking PID (OBD-II) support.

        public const int GapBetweenSupportCheckingDids = 0x20; //A support-checking DID manages the statuses of the DIDs from the next one up to this far after.

        private readonly WwhObdProtocol _wwhObdIso15765;
        /// <summary>
        /// Outer key is the ECU, inner key the DID. A missing entry means Unconfirmed, true means
        /// Supported and false means NotSupported.
        /// </summary>
        private readonly Dictionary<DetectedEcu, Dictionary<int, bool>> _didSupportStatus = new Dictionary<DetectedEcu, Dictionary<int, bool>>();
        public PidSupportDetector PidSupportDetector { get; }

        internal WwhObdSupportedDids(WwhObdProtocol wwhObdIso15765)
        {
            _wwhObdIso15765 = wwhObdIso15765;
            PidSupportDetector = new PidSupportDetector(this);
        }

        /// <summary>
        /// The getter never adds entries. An unknown ECU or DID reads as Unconfirmed.
        /// </summary>
        public DidSupport this[DetectedEcu ecu, int did]
        {
            get
            {
                if (_didSupportStatus.TryGetValue(ecu, out Dictionary<int, bool> ecuSupportStatuses))
                {
                    if (ecuSupportStatuses.TryGetValue(did, out bool didIsSupported))
                    {
                        if (didIsSupported)
                            return DidSupport.Supported;
                        else
                            return DidSupport.NotSupported;
                    }
                }
                return DidSupport.Unconfirmed;
            }
            internal set
            {
                // The setter creates an ECU's inner table the first time a status is written for
                // that ECU.
                if (!_didSupportStatus.TryGetValue(ecu, out Dictionary<int, bool> ecuSupportStatuses))
                {
                    ecuSupportStatuses = new Dictionary<int, bool>();
                    _didSupportStatus[ecu] = ecuSupportStatuses;
                }
                switch (value)
                {
                    case DidSupport.Unconfirmed:
                        // Setting Unconfirmed deletes the entry instead of storing a third value,
                        // which keeps the getter's "missing means Unconfirmed" rule.
                        ecuSupportStatuses.Remove(did);
                        break;
                    case DidSupport.Supported:
                        ecuSupportStatuses[did] = true;
                        break;
                    // Any value other than Unconfirmed and Supported is stored as not supported.
                    default:
                        ecuSupportStatuses[did] = false;
                        break;
                }
            }
        }

        public bool DetectAvailablePidsForASingleBatchOfEcus(List<DetectedEcu> ecusToCheck, bool logCommunications)
        {
            // With 0xF5E0 as the last support-checking DID, responses can cover DIDs 0xF401
            // through 0xF600.
            return DetectAvailableDidsForASingleBatchOfEcus(ecusToCheck, LastPidSupportCheckingDid, logCommunications);
        }
        /// <summary>
        /// ecusToCheck is consumed from its end. ECUs that got a filter, or whose filter start
        /// returned null, are removed. ECUs left after the interface's filter limit is hit remain
        /// for a later call. The method returns false when no filter could be started or when a
        /// filter start fails with any other error.
        /// </summary>
        public bool DetectAvailableDidsForASingleBatchOfEcus(List<DetectedEcu> ecusToCheck, int lastDidSupportDidToSend, bool logCommunications)
        {
            Tracer.WriteLine(TraceLevel.Info, "Preparing to detect DID support for up to " + ecusToCheck.Count + " ECUs/CAN IDs.");
            Tracer.WriteLine(TraceLevel.Info, "Using DID support requests " + Int32Tools.ToUppercaseHex(FirstSupportCheckingDid) + " to " + Int32Tools.ToUppercaseHex(lastDidSupportDidToSend) + ".");

            List<DetectedEcu> ecusForWhichFiltersHaveBeenAdded = new List<DetectedEcu>(ecusToCheck.Count);
            // Clearing first means the only filters active during this batch are the ones started
            // for it.
            _wwhObdIso15765.ClearFilters();
            while (ecusToCheck.Count > 0)
            {
                // Taking the last element lets RemoveAt run without shifting the rest of the list.
                int lastInListIndex = ecusToCheck.Count - 1;
                DetectedEcu ecu = ecusToCheck[lastInListIndex];
                AcceptedMessagesFilter filterParameters = ecu.Filter;
                PassThruError? filterStartResult = _wwhObdIso15765.StartFilter(filterParameters);
                if (filterStartResult == PassThruError.ExceededLimit)
                {
                    // Once at least one filter is running, hitting the limit just ends this batch;
                    // the remaining ECUs stay in ecusToCheck.
                    if (ecusForWhichFiltersHaveBeenAdded.Count > 0)
                        break;
                    Tracer.WriteLine(TraceLevel.Info, "Vehicle Communication Interface unable to start any filters.");
                    return false;
                }
                if (filterStartResult == PassThruError.NoError || filterStartResult == null)
                {
                    ecusToCheck.RemoveAt(lastInListIndex);
                    // A null start result still removes the ECU, but it is not added to the
                    // filtered list, so it is not queried in this batch.
                    if (filterStartResult != null)
                        ecusForWhichFiltersHaveBeenAdded.Add(ecu);
                }
                else
                {
                    Tracer.WriteLine(TraceLevel.Info, "Error starting PassThru API filter (WWH-OBD): " + _wwhObdIso15765.GetLastErrorMessageFromApi() + ".");
                    // Returns before any request is sent.
                    return false;
                }
            }
            bool processedSuccessfully = SendDidSupportDetectionMessagesForEcusAndProcessResponses(ecusForWhichFiltersHaveBeenAdded, lastDidSupportDidToSend, logCommunications);
            // Filters are cleared whether or not processing succeeded.
            _wwhObdIso15765.ClearFilters();
            return processedSuccessfully;
        }

        internal static bool IsDidSupportCheckingDid(int did)
        {
            // For example, 0xF420 is a support-checking DID. 0xF421 is not, because it is not a
            // multiple of 0x20, and 0xF900 is not, because it is above 0xF8E0.
            return did >= FirstSupportCheckingDid && did <= LastSupportCheckingDid && did % GapBetweenSupportCheckingDids == 0;
        }

        internal void WriteDetailsToTracer()
        {
            StringBuilder stringToPrint = new StringBuilder();
            stringToPrint.AppendLine("**Detected DID support for ECUs**");
            // Writes one line per ECU, labelled with its outgoing and incoming CAN IDs. Only DIDs
            // stored as supported are listed, in the dictionary's enumeration order.
            foreach (KeyValuePair<DetectedEcu, Dictionary<int, bool>> kvp in _didSupportStatus)
            {
                DetectedEcu ecu = kvp.Key;
                stringToPrint.AppendLine("ECU (" + Int32Tools.ToUppercaseHex(ecu.CanIdForOutgoingMessages) + "/" + Int32Tools.ToUppercaseHex(ecu.CanIdForIncomingMessages) + ") -");
                bool printedAnySupportedDids = false;
                foreach (KeyValuePair<int, bool> kvp2 in kvp.Value)
                {
                    int did = kvp2.Key;
                    bool didIsSupported = kvp2.Value;
                    if (didIsSupported)
                    {
                        if (printedAnySupportedDids)
                            stringToPrint.Append(", ");
                        else
                            stringToPrint.Append("DID support detected: ");
                        stringToPrint.Append(Int32Tools.ToUppercaseHex(did));
                        printedAnySupportedDids = true;
                    }
                }
                if (printedAnySupportedDids)
                    stringToPrint.AppendLine();
                else
                    stringToPrint.AppendLine("No DIDs detected.");
            }
            Tracer.WriteLine(TraceLevel.Info, stringToPrint.ToString());
        }

        internal void SetDidSupportForDidRange(DetectedEcu ecu, int firstDid, int lastDid, DidSupport value)
        {
            // Both ends are inclusive, so firstDid 0xF421 and lastDid 0xF8E0 set every DID from
            // 0xF421 to 0xF8E0.
            for (int did = firstDid;  did <= lastDid;  did++)
            {
                this[ecu, did] = value;
            }
        }

        internal void RemoveEcusFromListWhereSupportStatusIsAlreadyKnown(List<DetectedEcu> ecusToQuery, int didSupportDid)
        {
            // Walking backwards means RemoveAt never shifts an element that has not been visited
            // yet.
            int ecuIndex = ecusToQuery.Count - 1;
            while (ecuIndex >= 0)
            {
                DetectedEcu ecu = ecusToQuery[ecuIndex];
                if (DidSupportAlreadyDetectedForDidSupportDid(ecu, didSupportDid))
                {
                    ecusToQuery.RemoveAt(ecuIndex);
                }
                ecuIndex--;
            }
        }

        internal bool DidSupportAlreadyDetectedForDidSupportDid(DetectedEcu ecu, int didSupportDid)
        {
            // Checks the 32 DIDs that a response to didSupportDid would cover. For example, 0xF400
            // covers 0xF401 to 0xF420. If any of them is still Unconfirmed, the ECU still needs
            // querying.
            int lastDidSupportAffectedByThisRequest = didSupportDid + GapBetweenSupportCheckingDids;
            for (int did = didSupportDid + 1; did <= lastDidSupportAffectedByThisRequest; did++)
            {
                DidSupport didSupportStatus = this[ecu, did];
                if (didSupportStatus == DidSupport.Unconfirmed)
                    return false;
            }
            return true;
        }

        private bool SendDidSupportDetectionMessagesForEcusAndProcessResponses(List<DetectedEcu> ecusForWhichFiltersHaveBeenAdded, int lastDidSupportDidToSend, bool logCommunications)
        {
            bool detectionProceededAsExpectedWithNoFurtherActionRequired = true;
            if (ecusForWhichFiltersHaveBeenAdded.Count > 0)
            {
                // Support-checking DIDs are visited in ascending order from 0xF400, in steps of
                // 0x20, including lastDidSupportDidToSend itself. Each step builds on the statuses
                // recorded in earlier steps.
                for (int didSupportDid = FirstSupportCheckingDid; didSupportDid <= lastDidSupportDidToSend; didSupportDid += GapBetweenSupportCheckingDids)
                {
                    // The copy is trimmed per DID, so ECUs whose 32 statuses are all known are not
                    // asked again.
                    List<DetectedEcu> ecusToQuery = ecusForWhichFiltersHaveBeenAdded.ToList(); //Copy list so it can be modified while iterating
                    RemoveEcusFromListWhereSupportStatusIsAlreadyKnown(ecusToQuery, didSupportDid);
                    // SendDidSupportRequests removes ECUs as it messages or skips them, and stops
                    // early when the send buffer fills. The loop calls it again until none are
                    // left. A failed call ends detection with false.
                    while (ecusToQuery.Count > 0)
                    {
                        bool sentSuccessfully = SendDidSupportRequests(ecusToQuery, didSupportDid, logCommunications);
                        if (!sentSuccessfully)
                            return false;
                    }
                }
            }

            return detectionProceededAsExpectedWithNoFurtherActionRequired;
        }

        private bool SendDidSupportRequests(List<DetectedEcu> ecusToQuery, int didSupportDid, bool logCommunications)
        {
            // An empty list counts as success, with nothing to send.
            if (ecusToQuery.Count == 0)
                return true;

            try
            {
                // Responses are only credited to ECUs in this list, which starts with every ECU
                // about to be queried.
                List<DetectedEcu> ecusMessaged = new List<DetectedEcu>(ecusToQuery);
                // The queue is cleared once for the whole round. Each send then passes
                // clearIncomingMessageQueueBeforeSending false, so replies to earlier requests in
                // this round are not discarded.
                _wwhObdIso15765.ClearIncomingMessageQueue();
                List<PassThruMessage> receivedMessages = new List<PassThruMessage>();
                bool pauseSendingMessages = false;

                while (ecusToQuery.Count > 0 && !pauseSendingMessages)
                {
                    int lastInListIndex = ecusToQuery.Count - 1;
                    DetectedEcu ecu = ecusToQuery[lastInListIndex];
                    DidSupport didSupportOfMessageToSend = this[ecu, didSupportDid];
                    // A support-checking DID is only requested when an earlier bitmap marked it
                    // supported, except 0xF400, which is always requested. For example, 0xF420 is
                    // sent only if that bit in the ECU's 0xF400 response was set.
                    if (didSupportOfMessageToSend == DidSupport.Supported || didSupportDid == FirstSupportCheckingDid)
                    {
                        CanAddress destination = new CanAddress(ecu.IdSize, ecu.CanIdForOutgoingMessages);
                        PassThruMessage requestMessage = _wwhObdIso15765.CreateUdsReadDataByIdentifierRequest(destination, didSupportDid, null);
                        try
                        {
                            // When the send throws MessageSendException, the ECU stays at the end
                            // of the list, and the next call from
                            // SendDidSupportDetectionMessagesForEcusAndProcessResponses retries
                            // it.
                            _wwhObdIso15765.SendMessage(requestMessage, 1000, logCommunications: logCommunications, clearIncomingMessageQueueBeforeSending: false);
                            ecusToQuery.RemoveAt(lastInListIndex);
                            ecusMessaged.Add(ecu);
                       }
                        catch (MessageSendException) //Buffer filled, stop sending messages
                        {
                            pauseSendingMessages = true;
                        }
                        // Draining after each attempt gathers responses while requests are still
                        // being sent.
                        ReadAnyIncomingMessagesWithoutWaiting(receivedMessages, logCommunications);
                    }
                    else
                    {
                        // The support-checking DID is unsupported or unconfirmed for this ECU, so
                        // it is dropped without sending.
                        ecusToQuery.RemoveAt(lastInListIndex);
                    }
                }
                // Keeps reading until the reader returns null, collecting any late replies, before
                // the whole batch of responses is evaluated.
                ReadIncomingMessagesForOneSecond(receivedMessages, logCommunications);
                RecordDidSupportIndicatedByResponses(ecusMessaged, receivedMessages, didSupportDid);
            }
            catch (Exception e)
            {
                // Any other exception is logged and reported as false, which makes the caller
                // abandon the batch.
                Tracer.WriteException(TraceLevel.Error, "Unexpected error occurred during DID support detection.", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads without blocking until no message is waiting. A read exception is logged as a
        /// warning, and the messages already collected are kept.
        /// </summary>
        private void ReadAnyIncomingMessagesWithoutWaiting(List<PassThruMessage> receivedMessages, bool logCommunications)
        {
            try
            {
                while (true)
                {
                    PassThruMessage? incomingMessage = _wwhObdIso15765.ReadIncomingMessageButDoNotWait(logCommunications);
                    if (incomingMessage == null)
                        break;
                    receivedMessages.Add((PassThruMessage)incomingMessage);
                }
            }
            catch (Exception e)
            {
                Tracer.WriteException(TraceLevel.Warning, "Problem reading messages during DID support detection.", e);
            }
        }

        private void ReadIncomingMessagesForOneSecond(List<PassThruMessage> receivedMessages, bool logCommunications)
        {
            J2534MessageReader reader = _wwhObdIso15765.GetMessageReader(1000, logCommunications);
            bool readingCompleted = false;
            while (!readingCompleted)
            {
                PassThruMessage? receivedMessage = reader.ReadMessage();
                if (receivedMessage != null)
                    receivedMessages.Add((PassThruMessage)receivedMessage);
                else
                    readingCompleted = true;
            }
        }

        private void RecordDidSupportIndicatedByResponses(List<DetectedEcu> messagedEcus, List<PassThruMessage> receivedMessages, int didSupportDid)
        {
            foreach (PassThruMessage message in receivedMessages)
            {
                // A usable reply needs 11 bytes: four bytes ahead of the response service ID, then
                // the ID, two DID bytes and four bitmap bytes.
                if (message.Data.Length < 11)
                    continue;
                byte responseId = message.Data[4];
                // The DID is read high byte first. For example, Data[5] = 0xF4 and Data[6] = 0x20
                // give 0xF420.
                int responseDid = (message.Data[5] * 0x100) + message.Data[6];

                // Replies to another service, or to a different DID such as a late reply from an
                // earlier round, are ignored.
                if (responseId != (byte)UdsResponseServiceId.ReadDataByIdentifier || responseDid != didSupportDid)
                    continue;
                uint? receivedMessageCanId = message.ReceivedMessageCanId;
                // The sender is identified by matching both the CAN ID size and the incoming CAN
                // ID against the ECUs messaged in this round. Unmatched replies are skipped.
                DetectedEcu messageSource = messagedEcus.Find(ecu =>
                    ecu.IdSize == message.ReceivedMessageCanIdSize && ecu.CanIdForIncomingMessages == receivedMessageCanId
                );
                if (messageSource == null)
                    continue;
                byte[] supportIndicatingBits = new byte[4];
                Array.Copy(message.Data, 7, supportIndicatingBits, 0, supportIndicatingBits.Length);
                RecordDidSupportIndicatedByResponse(messageSource, didSupportDid, supportIndicatingBits);
            }
        }

        private void RecordDidSupportIndicatedByResponse(DetectedEcu messageSource, int didSupportDid, byte[] supportIndicatingBits)
        {
            int firstDidSupportAffectedByMessage = didSupportDid + 1;
            int lastDidSupportAffectedByThisRequest = didSupportDid + GapBetweenSupportCheckingDids;
            int bitArrayIndex = 0;
            // Bit index i decides the status of DID didSupportDid + 1 + i for i from 0 to 31. Bit
            // order within each byte is left to BinaryTools.BitIsSet.
            for (int did = firstDidSupportAffectedByMessage; did <= lastDidSupportAffectedByThisRequest; did++)
            {
                bool didIsSupported = BinaryTools.BitIsSet(supportIndicatingBits, bitArrayIndex);
                this[messageSource, did] = didIsSupported ? DidSupport.Supported : DidSupport.NotSupported;
                // Only the last DID in the range can be a support-checking DID, so this marks DIDs
                // beyond the current range. For example, if 0xF400's reply clears the bit for
                // 0xF420, DIDs 0xF421 to 0xF8E0 become NotSupported. As a result, later
                // support-checking DIDs are skipped for that ECU, and the ECU drops out of later
                // rounds.
                if (IsDidSupportCheckingDid(did) && !didIsSupported) //Some support-checking DIDs may not be queried, but DIDs addressed by them are known t be not supported.
                    SetDidSupportForDidRange(messageSource, did + 1, LastSupportCheckingDid, DidSupport.NotSupported);
                bitArrayIndex++;
            }
        }
    }
}
