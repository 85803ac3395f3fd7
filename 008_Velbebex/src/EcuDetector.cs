using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;

using Velbebex.Common;
using QuavoRix;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text;

/// <summary>
/// Contains logic for setting up the message filters and attempting to identify the ECU's on the
/// vehicle that is connected, and what the communication bus properties are.
/// </summary>
internal class EcuDetector
{
    private readonly FlowControlFilterEnumerator _ecuRangeFiltersEnumerator;
    private readonly WwhObdProtocol _library;
    private readonly HashSet<DetectedEcu> _currentDetectedEcus = new HashSet<DetectedEcu>();
    private readonly int _maximumEcuExpectedToBeFound = 1;
    /// <summary>
    /// The positive reply to reading DID 0xF810 followed by one value byte; the compliance check
    /// matches these four bytes right after the CAN ID.
    /// </summary>
    private readonly byte[] _uds_ProtocolIdResponseCheck = new byte[] { 0x62, 0xF8, 0x10, 0x01 };

    /// <summary>
    /// Ctor.  Takes the config for how many ECUs are expected to be found.
    /// </summary>
    /// <param name="config"></param>
    /// <param name="library"></param>
    public EcuDetector(WwhObdIso15765AdvancedConfiguration config, WwhObdProtocol library)
    {
        // A count of zero or below turns off the limit, as IsMaximumReached shows.
        _maximumEcuExpectedToBeFound    = config.MaximumEcuDetectionCount;

        Tracer.WriteLine(TraceLevel.Info, $"Searching for {_maximumEcuExpectedToBeFound} ECUs.");

        _ecuRangeFiltersEnumerator = config.GetEcuRangeFiltersEnumerator();

        // Moves the enumerator to its first range so that Current is valid the first time filters
        // are installed.
        _ecuRangeFiltersEnumerator.MoveNext();

        _library = library;
    }

    /// <summary>
    /// Will be true if a hard error was enountered.
    /// </summary>
    public bool DetectionStopped { get; private set; } = false;

    /// <summary>
    /// Will be true if another call to <see cref="TryDetectMoreEcus"/> would be a waste of
    /// resources because all ranges are used, an error stopped detection or the configured limit is reached.
    /// </summary>
    public bool IsDetectionComplete
    {
        get
        {
            if (_ecuRangeFiltersEnumerator.EnumerationIsComplete || DetectionStopped || IsMaximumReached)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Will be true if the limit configured for the number of ECUs to detect has been reached.
    /// True when we won't be testing ECU's any further even if there are ranges to try left to test.
    /// </summary>
    public bool IsMaximumReached => _maximumEcuExpectedToBeFound > 0
                                 && !(DetectedEcus.Count < _maximumEcuExpectedToBeFound);

    /// <summary>
    /// The ECU's that have been detected so far.
    /// </summary>
    public ImmutableList<DetectedEcu> DetectedEcus { get; private set; } = ImmutableList<DetectedEcu>.Empty;

    /// <summary>
    /// Will be true if this vehicle is proven to be 'WWH-OBD compliant'.
    /// For this to become true, an ECU has to have responded
    /// with data that appears to be an ISO 15031-5 Protocol Identification response.
    /// </summary>
    public bool AnyWwhObdCompliant { get; private set; } = false;

    /// <summary>
    /// Runs a detection across a single range.  This can be called multiple times to continue running on the next range.
    /// May do nothing if no ECUs are found.
    /// Returns false once complete.  Returns true if there is still more that can be done.
    /// </summary>
    public bool TryDetectMoreEcus()
    {
        // If we didn't have a hard error, and all of the filter ranges are used then no more further detection can be done - finally
        // test the current filters and exit.
        if (_ecuRangeFiltersEnumerator.EnumerationIsComplete || DetectionStopped)
        {
            return false;
        }
            
        if (IsMaximumReached)
        {
            Tracer.WriteLine(TraceLevel.Info, $"Skipping additional ECU detection due to Maximum ECU configuration.");
            return false;
        }

        // Filters are cleared after every pass, even when detection did not run, so no
        // half-installed set is left behind.
        bool canDetect = InstallEcuDetectionFilters();

        if (canDetect)
        {
            DetectWithInstalledFilters();
        }

        ClearEcuDetectionFilters();

        // True means this pass installed its filters; later calls keep going until the ranges run
        // out.
        return canDetect;
    }

    /// <summary>
    /// Call this method to get some literal output for logging and debugging purposes.  It is OK to call this before detection is complete too.
    /// </summary>
    internal void LogDetectedEcus()
    {
        StringBuilder result = new StringBuilder();
        bool          comma  = false;
        
        foreach (var ecu in DetectedEcus)
        {
            if (comma) result.Append(", ");

            result.Append("(" + ecu.CanIdForOutgoingMessages.ToUppercaseHex() + "/" + ecu.CanIdForIncomingMessages.ToUppercaseHex() + ")");

            comma = true;
        }

        Tracer.WriteLine(TraceLevel.Info, $"Detected ECUS (outgoing CAN ID/incoming CAN ID): {result}");
    }

    /// <summary>
    /// Starts a SinglePassFilter for each CAN ID range that has not been tested yet.  If there aren't
    /// sufficient free filters to start one then false is returned and nothing is installed.
    /// </summary>
    /// <returns></returns>
    private bool InstallEcuDetectionFilters()
    {
        // Always remove all pre-existing filters.
        ClearEcuDetectionFilters();

        bool anyInstalled = false;

        // Try adding filters now, while there are some ECU's left in the range.
        while (!_ecuRangeFiltersEnumerator.EnumerationIsComplete)
        {
            // Pass in the filter, and the accepted response ID, as well as complimentary flow control ID.
            AcceptedMessagesFilter currentFilter = _ecuRangeFiltersEnumerator.Current;
            // Filters are added one by one until the device reports that none are left; each range
            // is moved past only after its filter is in place.
            var result = _library.StartFilter(currentFilter);

            if (result.Value == PassThruError.NoError)
            {
                anyInstalled = true;
                _ecuRangeFiltersEnumerator.MoveNext();
            }
            else if (result.Value == PassThruError.ExceededLimit)
            {
                // There are no more free filters (this is a very common occurrance!)
                break;
            }
            else
            {
                // Any other device error stops detection for good, and IsDetectionComplete stays
                // true from then on.
                DetectionStopped = true;

                string failureMessage = _library.GetLastErrorMessageFromApi();
                Tracer.WriteLine(TraceLevel.Error, $"Error occurred setting filter during ECU detection: \"{failureMessage}\".  Detection stopped.");

                return false;
            }
        }

        return anyInstalled;
    }

    private void ClearEcuDetectionFilters()
    {
        _library.ClearFilters();
    }

    private void DetectWithInstalledFilters()
    {   
        List<ActiveJ2534MessageFilter> filters = _library.GetActiveMessageFilters();

        // With no active filters there is nothing to send the broadcast through.
        if (filters.Count == 0) return;

        Tracer.WriteLine(TraceLevel.Info, $"Detecting ECUs using {filters.Count} message filters.");

        string filterList       = string.Join(", ", filters.Select(f => $"{f.FilterParameters.AcceptedResponseAddress.ToUppercaseHex()}" +
                                                                        $"/{f.FilterParameters.FlowControlAddress.ToUppercaseHex()}").ToList());

        Tracer.WriteLine(TraceLevel.Info, $"Filters (accepted/flow) : {filterList}");

        // Create a common read address request that most vehicles will respond to that are OBD compliant.
        var udsRequest      = _library.CreateUdsReadDataByIdentifierBroadcastRequest(0xF810, null);
        // Broadcasts a read of DID 0xF810 so that every ECU behind an installed filter replies.
        var responses       = _library.SendMessage(udsRequest, 2000, 1000, true);
        
        HashSet<uint> idsForWhichAMatchForThisFilterWasFound        = new HashSet<uint>();
        HashSet<uint> idsReceivedWithNoMatchingFilterFoundForThem   = new HashSet<uint>();            
        
        while (true)
        {
            PassThruMessage? responseMessage = responses.ReadMessage();

            // Null when no more messages.                
            if (!responseMessage.HasValue) break;

            PassThruMessage message = responseMessage.Value;

            if (message.ReceivedMessageUsesExtendedAddressing)
            {
                // With extended addressing the first bytes are not the CAN ID, so these replies
                // cannot be matched to a filter.
                continue;
            }

            uint? receivedId        = message.ReceivedMessageCanId;
            var   receivedIdSize    = message.ReceivedMessageCanIdSize;

            if (receivedId != null)
            {
                // Both the ID and its 11/29-bit size must match, since one number can appear at
                // both sizes.
                int matchingFilterIndex = filters.FindIndex(f => f.FilterParameters != null
                                                              && f.FilterParameters.AcceptedResponseAddress == receivedId
                                                              && f.FilterParameters.IdSize == receivedIdSize);

                if (matchingFilterIndex < 0)
                {
                    idsReceivedWithNoMatchingFilterFoundForThem.Add(receivedId.Value);
                }
                else
                {
                    idsForWhichAMatchForThisFilterWasFound.Add(receivedId.Value);

                    DetectedEcu nextEcu = new DetectedEcu(filters[matchingFilterIndex].FilterParameters);

                    // The HashSet stops an ECU that replies more than once, or appears in a later
                    // pass, from being added again.
                    if (_currentDetectedEcus.Add(nextEcu))
                    {
                        DetectedEcus = DetectedEcus.Add(nextEcu);

                        Tracer.WriteLine(TraceLevel.Info, $"ECU CAN ID pair detected: for transmission {nextEcu.CanIdForOutgoingMessages:X8}, for receipt {nextEcu.CanIdForIncomingMessages:X8}.");

                        // Determine if the Protocol ID response came back.
                        bool compliant = VehicleIsComplaintWithMessage(message);
                        string which = compliant ? "ECU is WWH-OBD compliant." : "ECU is not WWH-OBD compliant - protocol identification response data was: " + message.GetDataAsHexString(20);

                        Tracer.WriteLine(TraceLevel.Info, which);

                        // A single compliant ECU is enough to mark the vehicle; the flag is never
                        // set back to false.
                        AnyWwhObdCompliant = AnyWwhObdCompliant || compliant;
                    }
                }
            }
        }

        WriteReceivedCanIdDetectionSummary(filters, idsForWhichAMatchForThisFilterWasFound, idsReceivedWithNoMatchingFilterFoundForThem);
    }

    private bool VehicleIsComplaintWithMessage(PassThruMessage message)
    {
        bool result = false;

        byte[] complianceCheckBytesPrefix = _uds_ProtocolIdResponseCheck;

        // Four CAN ID bytes plus the four-byte prefix, so at least 8 data bytes are needed.
        int offsetSum = 4 + complianceCheckBytesPrefix.Length;

        if (message.ProtocolSupportsCanId && message.Data != null && message.DataSize >= offsetSum)
        {
            if (!message.ReceivedMessageUsesExtendedAddressing)
            {
                result = message.Data.Skip(4)
                                     .Take(complianceCheckBytesPrefix.Length)
                                     .SequenceEqual(complianceCheckBytesPrefix);
            }
        }

        return result;
    }

    private void WriteReceivedCanIdDetectionSummary(List<ActiveJ2534MessageFilter> filters,
                                  HashSet<uint>           idsForWhichAMatchForThisFilterWasFound,
                                  HashSet<uint>           idsReceivedWithNoMatchingFilterFoundForThem)
    {
        // These are unique CAN IDs from this pass only, not the running total of ECUs.
        int ecusAlreadyDetected = idsForWhichAMatchForThisFilterWasFound.Count;
        int anotherDetected     = idsReceivedWithNoMatchingFilterFoundForThem.Count;

        Tracer.WriteLine(TraceLevel.Info, $"{ecusAlreadyDetected} unique CAN IDs received that each match one of {filters.Count} filters.");
        Tracer.WriteLine(TraceLevel.Info, $"CAN IDs with match: " + string.Join(", ", idsForWhichAMatchForThisFilterWasFound.Select(id => id.ToUppercaseHex()).ToList()));
        Tracer.WriteLine(TraceLevel.Info, $"{anotherDetected} unique CAN IDs received didn't match any of {filters.Count} filters.");
        Tracer.WriteLine(TraceLevel.Info, $"CAN IDs without match: " + string.Join(", ", idsReceivedWithNoMatchingFilterFoundForThem.Select(id => id.ToUppercaseHex()).ToList()));
        Tracer.WriteLine(TraceLevel.Info, $"Total {DetectedEcus.Count} CAN IDs detected so far for ECU communication.");
    }
}
