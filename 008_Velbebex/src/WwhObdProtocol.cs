/*
 * Queries WWH-OBD data identifiers over ISO 15765 through a J2534 pass-through channel, turning
 * road-speed and engine-speed replies into OBD-II measurement objects and picking out a VIN.
 * AcquireVin and ReadDataIdentifiers both run IdentifyEcus once per instance first. IdentifyEcus
 * puts ECUs that support a configured DID first and starts one J2534 filter per ECU until the
 * device refuses more. Each query goes only to ECUs the shared supported-DID map marks as
 * supporting that DID. Replies are accepted only from the queried ECU's incoming CAN ID, and the
 * classic OBD-II PID hooks return null.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

internal class WwhObdProtocol : Iso15765Base
{
    /// <summary>
    /// Set by IdentifyEcus and never cleared, so filter setup runs at most once per instance, even
    /// when no filter could be started.
    /// </summary>
    private bool _identificationProcessIsDone;
    /// <summary>
    /// Placeholder pair that is prefixed to UDS response data and then overwritten with the
    /// measurement's test mode and PID, so the payload reaches OBD-II parsers as mode, PID, data.
    /// </summary>
    private readonly ReadOnlyCollection<byte> _vehicleSpeedAndEngineRpmHeaderBytes =
        new ReadOnlyCollection<byte>(
            new List<byte>(2)
                {
                    0x00 /* Service identifier reserved by ISO 14230-1 */, 
                    0x00 /* Service identifier reserved by ISO 14230-1 */
                }
            );
    private readonly WwhObdSupportedDids _supportedDids;
    private EcuDetector _ecuDetector;
    /// <summary>
    /// Starts false and becomes true once a ReadDataIdentifiers call has sent at least one query;
    /// from then on, VIN DIDs are skipped.
    /// </summary>
    private bool _firstIteration;
    
    internal WwhObdProtocol(IPassThruApi passThruApiToUse, uint passThruApiChannel, WwhObdIso15765AdvancedConfiguration configurationToUse, bool logUdsRequestsToIso15765PerformanceTest, J2534MessageSendingThrottle sendingThrottle) : base(passThruApiToUse, passThruApiChannel, sendingThrottle)
    {
        // Configuration is assigned before the supported-DID map is built with this instance, so
        // it is already set at that point.
        Configuration = configurationToUse;
        _supportedDids = new WwhObdSupportedDids(this);
    }

    /// <summary>
    /// Created on first access from the specific configuration and this protocol, then reused.
    /// </summary>
    public EcuDetector EcuDetector
    {
        get
        {
            if (_ecuDetector == null)
            {
                _ecuDetector = new EcuDetector(ConfigurationAsSpecificType, this);
            }

            return _ecuDetector;
        }
    }

    public WwhObdSupportedDids SupportedDidMap => _supportedDids;

    private WwhObdIso15765AdvancedConfiguration ConfigurationAsSpecificType => (WwhObdIso15765AdvancedConfiguration)Configuration;

    /// <summary>
    /// Asks detected ECUs in order and returns the first VIN deduced from any reply, or null if
    /// none supplies one; an exception is logged and also yields null.
    /// </summary>
    public override string AcquireVin()
    {
        string deducedVin = null;

        try
        {
            Tracer.WriteLine(TraceLevel.Info, "Attempting to acquire VIN via WWH-OBD (using ISO15765 protocol).");

            if (!_identificationProcessIsDone)
            {
                IdentifyEcus();
            }

            foreach (var detectedEcu in EcuDetector.DetectedEcus)
            {
                var ecuLogicalAddress = new CanAddress(detectedEcu.IdSize, detectedEcu.CanIdForOutgoingMessages);
                var udsReadVinRequest = CreateWwhObdVinRequest(ecuLogicalAddress);
                Tracer.WriteLine(TraceLevel.Info, "Sending WWH-OBD-based VIN request");
                var rxMessageReader = this.SendMessage(udsReadVinRequest, 500, 500, logCommunications: true);

                // Replies that yield no VIN are skipped; a null read means nothing arrived in
                // time, ends this ECU and moves on to the next.
                do
                {
                    var readMessage = rxMessageReader.ReadMessage();

                    if (readMessage != null)
                    {
                        deducedVin = GetVinOrPinFromResponseMessage(readMessage.Value, "WWH-OBD", 0xF802, 17);
                    }
                    else
                    {
                        Tracer.WriteLine(TraceLevel.Info, $"Response to WWH-OBD-based VIN request not received within {rxMessageReader.MaximumReadingTimeInMilliseconds} milliseconds.");
                        break;
                    }
                } while (deducedVin == null);

                // Stops at the first ECU that supplied a VIN, so later ECUs are never asked.
                if (deducedVin != null) break;
            }
        }
        catch (Exception ex)
        {
            Tracer.WriteLine(TraceLevel.Info, $"Acquiring VIN via WWH-OBD failed: {ex.Message}");
        }

        return deducedVin;
    }

    /// <summary>
    /// Sends UDS ReadDataByIdentifier queries for each configured DID flagged for sending and
    /// collects speed and RPM measurements. The VIN comes back through the out parameter, where a
    /// later non-empty VIN overwrites an earlier one; it stays null when no VIN is read.
    /// </summary>
    internal IEnumerable<ObdiiBase<double>> ReadDataIdentifiers(bool queryPidsUsingSingleFilterIfPossible, out string deducedVinIfQueriesPerformed)
    {
        deducedVinIfQueriesPerformed = null;
        var wwhObdMeasurementsFound = new List<ObdiiBase<double>>();
        var newQueriesPerformed = false;

        if (!_identificationProcessIsDone)
        {
            IdentifyEcus();
        }

        foreach (var dataIdentifier in ConfigurationAsSpecificType.DataIdentifiers)
        {
            if (_firstIteration && dataIdentifier.Type == WwhObdDidType.Vin) continue;

            // DIDs with neither sending flag are not queried and do not count towards
            // newQueriesPerformed.
            if (dataIdentifier.SendToFirstDidSupportingEcu || dataIdentifier.SendToAllDidSupportingEcus)
            {
                string potentiallyDeducedVin;
                ExecuteUdsReadDataByIdentifierQueryAndProcessResponses(dataIdentifier, wwhObdMeasurementsFound, out potentiallyDeducedVin, queryPidsUsingSingleFilterIfPossible);
                if (!String.IsNullOrEmpty(potentiallyDeducedVin)) deducedVinIfQueriesPerformed = potentiallyDeducedVin;
                newQueriesPerformed = true;
            }
        }

        // The OR keeps the flag true once set; a call that sent nothing leaves it unchanged, so
        // VIN DIDs stay eligible until queries actually go out.
        _firstIteration |= newQueriesPerformed;

        return wwhObdMeasurementsFound;
    }

    /// <summary>
    /// Classic OBD-II PID exchanges are not used here; both overrides return null for any input.
    /// </summary>
    internal override byte[] GetObdiiPidResponse(PassThruMessage message)
    {
        return null;
    }

    internal override PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte obdiiPidServiceId, byte obdiiPid, bool obdiiPidServiceIdIsZero)
    {
        return null;
    }

    /// <summary>
    /// Asks for DID 0xF802, the same identifier AcquireVin passes to
    /// GetVinOrPinFromResponseMessage.
    /// </summary>
    private PassThruMessage CreateWwhObdVinRequest(CanAddress address)
    {
        return CreateUdsReadDataByIdentifierRequest(address, 0xF802);
    }

    /// <summary>
    /// Asks ECUs whose supported-DID entry for this DID is Supported, in detection order. With only
    /// SendToFirstDidSupportingEcu set, just the first such ECU is asked, whether or not it
    /// answers. If no ECU qualifies, nothing is sent.
    /// </summary>
    private void ExecuteUdsReadDataByIdentifierQueryAndProcessResponses(WwhObdDataIdentifier dataIdentifier, List<ObdiiBase<double>> wwhObdMeasurementsFound, out string deducedVinIfQueriesPerformed, bool queryPidsUsingSingleFilterIfPossible)
    {
        deducedVinIfQueriesPerformed = null;
        var ecusToQueryForParticularDataIdentifier = EcuDetector.DetectedEcus.Where(x => _supportedDids[x, dataIdentifier.DataIdentifier] == DidSupport.Supported);

        foreach (var ecu in ecusToQueryForParticularDataIdentifier)
        {
            var ecuLogicalAddress = new CanAddress(ecu.IdSize, ecu.CanIdForOutgoingMessages);
            var readDataByIdentifierRequest = CreateUdsReadDataByIdentifierRequest(ecuLogicalAddress, dataIdentifier.DataIdentifier);
            // The reader is drained until ReadMessage returns null, so one ECU can deliver several
            // replies.
            var rxMessageReader = this.InternalSendMessage(readDataByIdentifierRequest, 150, 150, queryPidsUsingSingleFilterIfPossible, true, obtainMessageReader: true);
            PassThruMessage? readMessageNullable;

            while ((readMessageNullable = rxMessageReader.ReadMessage()) != null)
            {
                var readMessage = readMessageNullable.Value;

                if (readMessage.ReceivedMessageCanId == ecu.CanIdForIncomingMessages)
                {
                    var udsResponseData = readMessage.GetSingleUdsDidResponseValue();                       

                    // A null result or a different DID skips the message.
                    if (udsResponseData != null && udsResponseData.Did == dataIdentifier.DataIdentifier)
                    {
                        // Speed needs at least one data byte and RPM at least two; shorter replies
                        // fall through and reading continues.
                        if (dataIdentifier.Type == WwhObdDidType.RoadSpeed && udsResponseData.ResponseData.Length >= 1)
                        {
                            var vehicleSpeedObdiiRelatedMeasurement = new ObdiiVehicleSpeed(TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph);
                            // Example: response data {0x2A} becomes {0x00, 0x00, 0x2A}, then the
                            // two leading bytes are replaced by the measurement's test mode and
                            // PID before parsing.
                            var vehicleSpeedServiceIdAndPid = _vehicleSpeedAndEngineRpmHeaderBytes.Concat(udsResponseData.ResponseData).ToArray();
                            vehicleSpeedServiceIdAndPid[0] = vehicleSpeedObdiiRelatedMeasurement.TestModeInResponseMessage;
                            vehicleSpeedServiceIdAndPid[1] = vehicleSpeedObdiiRelatedMeasurement.Pid;
                            vehicleSpeedObdiiRelatedMeasurement.InterpretRawResponseData(vehicleSpeedServiceIdAndPid);
                            wwhObdMeasurementsFound.Add(vehicleSpeedObdiiRelatedMeasurement);
                            // Stops reading this ECU once a measurement is stored, so each ECU
                            // adds at most one value per DID.
                            break;
                        }

                        if (dataIdentifier.Type == WwhObdDidType.EngineSpeed && udsResponseData.ResponseData.Length >= 2)
                        {
                            var rpmObdiiRelatedMeasurement = new ObdiiRpm();
                            var rpmServiceIdAndPid = _vehicleSpeedAndEngineRpmHeaderBytes.Concat(udsResponseData.ResponseData).ToArray();
                            rpmServiceIdAndPid[0] = rpmObdiiRelatedMeasurement.TestModeInResponseMessage;
                            rpmServiceIdAndPid[1] = rpmObdiiRelatedMeasurement.Pid;
                            rpmObdiiRelatedMeasurement.InterpretRawResponseData(rpmServiceIdAndPid);
                            wwhObdMeasurementsFound.Add(rpmObdiiRelatedMeasurement);
                            break;
                        }

                        // A VIN reply does not end the loop; reading continues, and a later
                        // non-empty VIN replaces an earlier one.
                        if (dataIdentifier.Type == WwhObdDidType.Vin)
                        {
                            var deducedVin = GetVinOrPinFromResponseMessages(new PassThruMessage[] { readMessage }, "WWH-OBD", dataIdentifier.DataIdentifier, 17);

                            if (!String.IsNullOrEmpty(deducedVin))
                            {
                                deducedVinIfQueriesPerformed = deducedVin;
                            }
                        }
                    }
                }
            }

            if (!dataIdentifier.SendToAllDidSupportingEcus)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Puts ECUs supporting at least one configured DID first, keeping detection order within each
    /// group. Example: detected A, B, C with only C supporting one gives C, A, B, so ECUs that will
    /// be queried get filters before the device limit is reached.
    /// </summary>
    private DetectedEcu[] OrderEcusForFiltersForWwhObd()
    {
        var detectedEcusWithDidsInOurConfiguration = new List<DetectedEcu>();
        var detectedEcusWithoutDidsInOurConfiguration = new List<DetectedEcu>();
        var dataIdentifiers = ConfigurationAsSpecificType.DataIdentifiers.Select(x => x.DataIdentifier).ToArray();

        foreach (var detectedEcu in EcuDetector.DetectedEcus)
        {
            var foundDid = false;

            foreach (var dataIdentifier in dataIdentifiers)
            {
                if (_supportedDids[detectedEcu, dataIdentifier] == DidSupport.Supported)
                {
                    detectedEcusWithDidsInOurConfiguration.Add(detectedEcu);
                    foundDid = true;
                    break;
                }
            }

            if (!foundDid)
            {
                detectedEcusWithoutDidsInOurConfiguration.Add(detectedEcu);
            }
        }

        return detectedEcusWithDidsInOurConfiguration.Concat(detectedEcusWithoutDidsInOurConfiguration).ToArray();
    }

    /// <summary>
    /// Clears existing filters, then starts filters in that order. ExceededLimit stops the loop and
    /// leaves the remaining ECUs for the device-limit log line. Any other failure is logged, and
    /// that ECU is dropped from the list.
    /// </summary>
    private void IdentifyEcus()
    {
        var ecusToFilter = OrderEcusForFiltersForWwhObd();
        ClearFilters();
        var ecusWithFiltersStarted = new List<DetectedEcu>();
        var ecusWithoutFiltersStarted = ecusToFilter.ToList();

        foreach (var ecu in ecusToFilter)
        {
            var filter = ecu.Filter;
            var startingFilterResult = StartFilter(filter);

            if (startingFilterResult == PassThruError.NoError)
            {
                ecusWithFiltersStarted.Add(ecu);
                ecusWithoutFiltersStarted.Remove(ecu);
            }
            else if (startingFilterResult == PassThruError.ExceededLimit)
            {
                break;
            }
            else
            {
                ecusWithoutFiltersStarted.Remove(ecu);

                // A null result is logged as an invalid or unsuitable filter rather than as a
                // J2534 error code.
                if (startingFilterResult != null)
                {
                    Tracer.WriteLine(TraceLevel.Warning, $"Starting J2534 filter failed with error {startingFilterResult}, for ECU {ecu}.");
                }
                else
                {
                    Tracer.WriteLine(TraceLevel.Warning, $"Starting J2534 filter failed - filter was invalid or inappropriate, for ECU {ecu}.");
                }
            }
        }

        if (ecusWithFiltersStarted.Count > 0)
        {
            var ecusWithFiltersStartedAsStr = String.Join(", ", ecusWithFiltersStarted.Select(x => x.ToString()).ToArray());
            Tracer.WriteLine(TraceLevel.Info, "Filters started: " + ecusWithFiltersStartedAsStr);
        }
        else
        {
            Tracer.WriteLine(TraceLevel.Info, "No filters started.");
        }

        if (ecusWithoutFiltersStarted.Count > 0)
        {
            var ecusWithoutFiltersStartedAsStr = String.Join(", ", ecusWithoutFiltersStarted.Select(x => x.ToString()).ToArray());
            Tracer.WriteLine(TraceLevel.Info, "Filters not started because of device limits: " + ecusWithoutFiltersStartedAsStr);
        }

        _identificationProcessIsDone = true;
    }
}
