/*
 * Runs OBD and UDS traffic over an ISO 15765 channel on top of Iso15765Base. It reads the VIN and
 * a PIN by broadcasting UDS ReadDataByIdentifier requests, then reads responses until one parses
 * or the reader runs out. It builds OBD-II PID requests whose service, PID and destination may be
 * rewritten by a configured redirection, and it starts the configured accepted-message filters.
 * The advanced configuration supplies the default broadcast address, the filter list and the
 * redirection table.
 */
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public class GeneralIso15765 : Iso15765Base
    {
        private readonly Iso15765AdvancedConfiguration _advancedConfiguration;

        internal GeneralIso15765(IPassThruApi api, uint channelId, Iso15765AdvancedConfiguration advancedConfiguration, bool extendedAddressing, J2534MessageSendingThrottle messageThrottle)
            : base(api, channelId, messageThrottle)
        {
            // The same object is stored in the inherited Configuration property, which supplies
            // DefaultBroadcastAddress, and in the typed field that gives access to
            // AcceptedMessages and PidRedirections.
            Configuration = advancedConfiguration;
            _advancedConfiguration = advancedConfiguration;
        }

        /// <summary>
        /// Attempts to get the VIN from the vehicle's ECU.
        /// </summary>
        /// <returns>The vehicle's VIN as returned from the vehicle, or null if it could not be acquired.</returns>
        public override string AcquireVin()
        {
            string vin = null;
            try
            {
                Tracer.WriteLine(TraceLevel.Info, "Attempting to acquire VIN via UDS (using ISO15765 protocol).");
                PassThruMessage messageToSend = GetVinRequestMessageForBroadcast();
                Tracer.WriteLine(TraceLevel.Info, "Sending UDS-based VIN request");
                J2534MessageReader reader = SendMessage(messageToSend, 500, 500, logCommunications: true);
                // Responses that do not parse as a VIN, such as replies from other ECUs, are
                // skipped. The loop ends only when one parses or the reader returns null.
                do
                {
                    PassThruMessage? responseMessage = reader.ReadMessage();

                    if (responseMessage == null)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Response to UDS-based VIN request not received within " + reader.MaximumReadingTimeInMilliseconds + " milliseconds.");
                        // Returning here gives null without going through the catch block. An
                        // exception also ends with null, because vin is only non-null once the
                        // loop has exited.
                        return null;
                    }

                    // A null result means this message did not yield a value, so the loop reads
                    // the next one.
                    vin = GetVinOrPinFromResponseMessage(responseMessage.Value, "UDS on CAN", 0xf190, 17);
                } while (vin == null);
            }
            catch (Exception exc)
            {
                Tracer.WriteLine(TraceLevel.Info, "Acquiring VIN via UDS failed: " + exc.Message);
            }
            return vin;
        }

        public override string AcquireValvivelPinViaUds()
        {
            string pin = null;
            try
            {
                Tracer.WriteLine(TraceLevel.Info, "Attempting to acquire PIN via UDS (using ISO15765 protocol).");
                PassThruMessage messageToSend = GetPinViaUdsRequestMessageForBroadcast();
                Tracer.WriteLine(TraceLevel.Info, "Sending UDS-based PIN request");
                J2534MessageReader reader = SendMessage(messageToSend, 500, 500, logCommunications: true);

                do
                {
                    PassThruMessage? responseMessage = reader.ReadMessage();

                    if (responseMessage == null)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Response to UDS-based VIN request not received within " + reader.MaximumReadingTimeInMilliseconds + " milliseconds.");
                        return null;
                    }

                    // The DID passed here is 0xFF16, the same identifier the request asked for.
                    pin = GetVinOrPinFromResponseMessage(responseMessage.Value, "UDS on CAN (PIN)", 0xff16, 17);
                } while (pin == null);
            }
            catch (Exception exc)
            {
                Tracer.WriteLine(TraceLevel.Info, "Acquiring PIN via UDS failed: " + exc.Message);
            }
            return pin;
        }

        public override string AcquireValvivelPinViaKwp2000()
        {
            string pin = null;
            try
            {
                Tracer.WriteLine(TraceLevel.Info, "Attempting to acquire PIN via KWP2000 (using ISO15765 protocol).");
                // Same DID as the UDS PIN request, but the request carries the two extra bytes set
                // up in GetPinViaKwp2000RequestMessageForBroadcast.
                PassThruMessage messageToSend = GetPinViaKwp2000RequestMessageForBroadcast();
                Tracer.WriteLine(TraceLevel.Info, "Sending KWP2000-based PIN request");
                J2534MessageReader reader = SendMessage(messageToSend, 500, 500, logCommunications: true);

                do
                {
                    PassThruMessage? responseMessage = reader.ReadMessage();

                    if (responseMessage == null)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Response to KWP2000 on ISO15765 PIN request not received within " + reader.MaximumReadingTimeInMilliseconds + " milliseconds.");
                        return null;
                    }

                    pin = GetVinOrPinFromResponseMessage(responseMessage.Value, "KWP2000 on ISO15765 (PIN)", 0xff16, 17);
                } while (pin == null);
            }
            catch (Exception exc)
            {
                Tracer.WriteLine(TraceLevel.Info, "Acquiring PIN via KWP2000 failed: " + exc.Message);
            }
            return pin;
        }

        internal override PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte service, byte pid, bool allowPidRequestRedirections)
        {
            // Wraps the detailed variant and discards the redirection details, keeping only the
            // message to transmit.
            MessageContext details = GetObdiiPidRequestMessageForTransmissionWithRedirectionDetails(service, pid, allowPidRequestRedirections);
            if (details == null)
                return null;

            return details.Message;
        }

        internal override MessageContext GetObdiiPidRequestMessageForTransmissionWithRedirectionDetails(
            byte service,
            byte pid,
            bool allowPidRequestRedirections,
            CanAddress messageDestination = null
        )
        {
            // Without an explicit destination, the request goes to the configured broadcast
            // address. A redirection can still replace it below.
            if (messageDestination == null)
                messageDestination = Configuration.DefaultBroadcastAddress;

            // service, pid and messageDestination are passed by ref, so after this call they hold
            // the values that will actually be sent.
            AddressingContext redirectionResult = ApplyPidRequestRedirection(ref service, ref pid, ref messageDestination, allowPidRequestRedirections);

            // The payload is the four address bytes followed by service and PID. For example,
            // service 0x01 and PID 0x0C give six bytes: four of address, then 0x01, then 0x0C.
            byte[] addressBytes = AddressToByteArray((uint)messageDestination.Address);
            byte[] messageData = new byte[6];
            Array.Copy(addressBytes, messageData, 4);
            messageData[4] = service;
            messageData[5] = pid;

            // The ID size comes from the final destination, so a redirected request uses the size
            // of its redirected broadcast address.
            PassThruMessage actuallyTransmittedMessage = CreatePassThruMessage(messageDestination.IdSize);
            actuallyTransmittedMessage.Data = messageData;
            return new MessageContext(actuallyTransmittedMessage, redirectionResult);
        }

        internal override byte[] GetObdiiPidResponse(PassThruMessage response)
        {
            List<byte> data = new List<byte>();
            // Skips the four leading address bytes and copies up to, but not including,
            // ExtraDataIndex. For example, ExtraDataIndex 8 returns Data[4..7]. An ExtraDataIndex
            // of 4 or less returns an empty array.
            for (int i = 4; i < response.ExtraDataIndex; i++)
            {
                data.Add(response.Data[i]);
            }
            return data.ToArray();
        }

        internal PassThruError StartAcceptedMessageFilters()
        {
            // Filters are started in configuration order. A filter refused because the interface's
            // limit was reached is only logged, and the remaining filters are still tried.
            foreach (AcceptedMessagesFilter filterParameters in _advancedConfiguration.AcceptedMessages)
            {
                // A null result is treated the same as NoError.
                PassThruError? filterResult = StartFilter(filterParameters);
                if (filterResult == PassThruError.NoError || filterResult == null)
                    continue;
                else if (filterResult == PassThruError.ExceededLimit)
                {
                    Tracer.WriteLine(TraceLevel.Warning, string.Format("{0:X}:{1:X} not added as a filter as the VCI's limit was exceeded.", filterParameters.FlowControlAddress, filterParameters.AcceptedResponseAddress));
                }
                else
                    return filterResult.Value;
            }
            return PassThruError.NoError;
        }
        
        private AddressingContext ApplyPidRequestRedirection(ref byte service, ref byte pid, ref CanAddress messageDestination, bool allowPidRequestRedirections)
        {
            // The original request is captured before the ref parameters can be overwritten, so
            // the context always records what was asked for.
            CanIdPair standardPid = new CanIdPair(service, pid);
            // The redirection table is only consulted when redirections are allowed. Otherwise the
            // request goes out unchanged.
            PidRequestRedirection redirection = allowPidRequestRedirections ? GetUnconditionalPidRequestRedirection(service, pid) : null;
            AddressingContext redirectionResult;
            if (redirection != null)
            {
                PidRequestWithBroadcastAddress actualRequestDetails = redirection.ActualTransmittedPidRequest;
                messageDestination = actualRequestDetails.BroadcastAddress;
                service = (byte)actualRequestDetails.ServiceNumber;
                pid = (byte)actualRequestDetails.Pid;
                CanIdPair actualTransmittedPidRequestWithoutBroadcastAddress = new CanIdPair(actualRequestDetails.ServiceNumber, actualRequestDetails.Pid);
                // The context records that a redirection happened, together with the original pair
                // and the transmitted pair, so responses can be related back to the requested PID.
                redirectionResult = new AddressingContext(true, standardPid, actualTransmittedPidRequestWithoutBroadcastAddress);
            }
            else
            {
                // Not redirected: the original and transmitted pairs are the same.
                redirectionResult = new AddressingContext(false, standardPid, standardPid);
            }

            return redirectionResult;
        }

        private PassThruMessage GetVinRequestMessageForBroadcast(int vinRequestIdentifier = 0xF190)
        {
            return CreateUdsReadDataByIdentifierBroadcastRequest(vinRequestIdentifier, null);
        }

        private PassThruMessage GetPinViaUdsRequestMessageForBroadcast()
        {
            return CreateUdsReadDataByIdentifierBroadcastRequest(0xFF16, null);
        }

        private PassThruMessage GetPinViaKwp2000RequestMessageForBroadcast()
        {
            byte[] additionalData = { 1, 1 };
            // The two bytes {1, 1} are appended as extra request data after the 0xFF16 identifier.
            return CreateUdsReadDataByIdentifierBroadcastRequest(0xFF16, additionalData);
        }

        private PidRequestRedirection GetUnconditionalPidRequestRedirection(int service, int pid)
        {
            PidRequestRedirection details = null;
            if (_advancedConfiguration.PidRedirections != null)
            {
                // When several entries match, the first one in the list wins. The result is null
                // when nothing matches or the table is absent.
                details = _advancedConfiguration.PidRedirections.FirstOrDefault(a => a.StandardPidRequest.ServiceNumber == service && a.StandardPidRequest.Pid == pid);
            }
            return details;
        }
    }
}
