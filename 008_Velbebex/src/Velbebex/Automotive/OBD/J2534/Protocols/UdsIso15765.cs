/// <summary>
/// Runs UDS ReadDataByIdentifier polling over an ISO 15765 pass-thru channel and turns the replies
/// into OBD-II style values and a VIN. StartFilters installs receive filters taken from the
/// connection settings plus one per physically addressed DID definition, and SendDidRequest then
/// sends a single DID request and waits for the matching reply. SendAnyDidRequests and AcquireVin
/// walk the configured DID definitions, evaluate each value in a reply, and log the outcome at most
/// once a minute per value through a timestamp dictionary held by the protocol instance. The small
/// types ahead of the protocol class only hold message, addressing and DID result data, and
/// ExtractVariableNamesFromFormula is a standalone helper that finds single-letter variables in
/// formula text.
/// </summary>
internal class MessageContext {
    private readonly Velbebex.Automotive.OBD.J2534.PassThruMessage message;

    private readonly AddressingContext addressing;

    public MessageContext(Velbebex.Automotive.OBD.J2534.PassThruMessage message, AddressingContext addressing) {
        this.message = message;
        this.addressing = addressing;
    }

    public Velbebex.Automotive.OBD.J2534.PassThruMessage Message {
        get {
            return this.message;
        }
    }

    public AddressingContext Addressing {
        get {
            return this.addressing;
        }
    }
}

internal class AddressingContext {
    private readonly bool isPhysicalAddressing;

    private readonly CanIdPair flowControlAddresses;

    private readonly CanIdPair responseAddresses;

    public AddressingContext(bool isPhysicalAddressing, CanIdPair flowControlAddresses, CanIdPair responseAddresses) {
        this.isPhysicalAddressing = isPhysicalAddressing;
        this.flowControlAddresses = flowControlAddresses;
        this.responseAddresses = responseAddresses;
    }

    public bool IsPhysicalAddressing {
        get {
            return this.isPhysicalAddressing;
        }
    }

    public CanIdPair FlowControlAddresses {
        get {
            return this.flowControlAddresses;
        }
    }

    public CanIdPair ResponseAddresses {
        get {
            return this.responseAddresses;
        }
    }
}

/// <summary>
/// Immutable pair of CAN identifiers; as a readonly struct it is copied by value, so a stored pair
/// cannot be changed through another reference.
/// </summary>
internal readonly struct CanIdPair {
    private readonly int sourceId;

    private readonly int destinationId;

    public CanIdPair(int sourceId, int destinationId) {
        this.sourceId = sourceId;
        this.destinationId = destinationId;
    }

    public int SourceId {
        get {
            return this.sourceId;
        }
    }

    public int DestinationId {
        get {
            return this.destinationId;
        }
    }
}

namespace Velbebex.Automotive.OBD.J2534.Protocols {
    using System.Collections.Generic;
    using System;
    using Velbebex.Common;
    using QuavoRix;
    using Velbebex.Automotive.AdvancedConfiguration;
    using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
    using Velbebex.Automotive.OBD.Commands;
    using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
    using Velbebex.Automotive.Vin;
    using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
    using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
    using System.Linq;
    using TorleLia.BrivaVik.Core.Units;
    using AcceptedMessagesFilter = Velbebex.Automotive.VehicleTypeDefinitions.PassThru.AcceptedMessagesFilter;

    /// <summary>
    /// Immutable pairing of a WWH-OBD DID type with its numeric value; both are fixed at
    /// construction.
    /// </summary>
    public class SimpleWwhObdDidResponse {
        private readonly WwhObdDidType didTypeValue;
        private readonly double doubleValue;

        public SimpleWwhObdDidResponse(WwhObdDidType didType, double value) {
            this.didTypeValue = didType;
            this.doubleValue = value;
        }

        public WwhObdDidType DidType {
            get {
                return this.didTypeValue;
            }
        }
        public double Value {
            get {
                return this.doubleValue;
            }
        }
    }

    public class UdsIso15765 : Iso15765Base {
        /// <summary>
        /// Keyed by value definition, this holds when each value was last logged so that repeated
        /// polling does not flood the trace; it lives as long as the protocol instance.
        /// </summary>
        private readonly Dictionary<ValueInDidResponse, DateTimeOffset> didValueLastLoggedTimestamps = new Dictionary<ValueInDidResponse, DateTimeOffset>();
        private readonly TimeSpan logInterval = TimeSpan.FromMinutes(1d);

        internal UdsIso15765(IPassThruApi passThruApi, uint channelId, UdsIso15765AdvancedConfiguration configuration, bool useTimingIsNotSupportedCommand, J2534MessageSendingThrottle throttle)
            : base(passThruApi, channelId, throttle) {
            // The UDS configuration is stored in the base Configuration property, and
            // UdsConfiguration casts it back, so that property must keep holding this type.
            Configuration = configuration;
        }

        internal UdsIso15765AdvancedConfiguration UdsConfiguration {
            get {
                return (UdsIso15765AdvancedConfiguration)Configuration;
            }
        }

        /// <summary>
        /// Collects the distinct single-letter variables in a formula and returns them in
        /// alphabetical order as 'A' plus the letter index. A letter counts only when it is not
        /// inside quotes and is not next to another letter, a digit or a '.', and is not followed,
        /// after optional whitespace, by '['. A rejected letter is not marked as seen, so a later
        /// standalone use can still count. Example: "AB+A" rejects A at 0 and B, then accepts A at
        /// 3, giving [A]; "A+B2*C" gives [A, C].
        /// </summary>
        public static List<char> ExtractVariableNamesFromFormula(string formula) {
            bool[] seenLetters = new bool[26];
            int numDetected = 0;
            bool charIsLiteral = false;
            char literalChar = (char)0;
            for (int x = 0; x < formula.Length; x++) {
                char c = formula[x];
                // A quote opens a literal; only the same quote character closes it, so a ' inside
                // a "..." literal is skipped like any other literal character.
                if (c == '"' || c == '\'') {
                    if (!charIsLiteral) {
                        charIsLiteral = true;
                        literalChar = c;
                        continue;
                    }

                    if (c == literalChar) { // So, mathematical char sequences such as this can exist: (X==Y)
                        charIsLiteral = false;
                        literalChar = (char)0;
                        continue;
                    }
                }

                if (!charIsLiteral) {
                    // An index of -1 means the character is not a letter, and such characters are
                    // never variables.
                    int letterIndex = CharTools.ZeroBasedLetterIndex(c);
                    bool confirmedVariable = letterIndex != -1;

                    // Letters already accepted are skipped, so each variable is counted once
                    // however often it appears.
                    if (confirmedVariable && !seenLetters[letterIndex]) {
                        int indexOfNextChar = x + 1;
                        if (StringTools.IndexIsInRange(formula, indexOfNextChar)) {
                            char nextChar = formula[indexOfNextChar];
                            confirmedVariable = confirmedVariable && CharTools.IsNotAToZ(nextChar);
                            confirmedVariable = confirmedVariable && nextChar != '.';
                            confirmedVariable = confirmedVariable && CharTools.IsNot0To9(nextChar);

                            // Rejects a letter followed by an index bracket even when whitespace
                            // separates them, as in "A [0]".
                            skipSpaces(formula, indexOfNextChar, ref confirmedVariable);
                        }

                        int indexOfPreviousChar = x - 1;
                        if (StringTools.IndexIsInRange(formula, indexOfPreviousChar)) {
                            char previousChar = formula[indexOfPreviousChar];
                            confirmedVariable = confirmedVariable && CharTools.IsNotAToZ(previousChar);
                            confirmedVariable = confirmedVariable && CharTools.IsNot0To9(previousChar);
                            confirmedVariable = confirmedVariable && previousChar != '.';
                        }

                        if (confirmedVariable) {
                            seenLetters[letterIndex] = true;
                            numDetected++;
                        }
                    }
                }
            }

            // The list is sized from the count of accepted letters, then filled by scanning the
            // flags in order, which gives alphabetical output whatever the order in the formula.
            var l = new List<char>(numDetected);
            for (int x = 0; x < seenLetters.Length; x++) {
                if (seenLetters[x]) {
                    l.Add((char)('A' + x));
                }
            }

            return l;
        }

        /// <summary>
        /// Copies the configured filters so the added per-DID filters do not change the
        /// configuration's own list.
        /// </summary>
        public PassThruError StartFilters() {
            var filters = UdsConfiguration.PassThruConnection.MessageFilters.ToList();

            initFiltersListForFunctionalModeOperation(filters);

            foreach (AcceptedMessagesFilter filterToStart in filters) {
                var equivalentFilter = filterToStart.ToAdvancedConfigurationEquivalent();
                // Filters whose equivalent is already active are skipped, so calling this again
                // does not start duplicates.
                if (!EquivalentFilterAlreadyActive(equivalentFilter)) {
                    PassThruError? result = StartFilter(equivalentFilter);
                    // A null result is treated as success. ExceededLimit only logs a warning and
                    // moves on to the next filter, while any other error returns at once and
                    // leaves the filters started so far in place.
                    if (result != null && result != PassThruError.NoError) {
                        if (result == PassThruError.ExceededLimit) {
                            Tracer.WriteLine(System.Diagnostics.TraceLevel.Warning, string.Format("{0:X}:{1:X} not added as a filter as the VCI's limit was exceeded.", filterToStart.FlowControlAddress, filterToStart.AcceptedResponseAddress), true);
                        } else {
                            return result.Value;
                        }
                    }
                }
            }

            return PassThruError.NoError;
        }

        public byte[] SendDidRequest(DidDefinition definition, bool logCommunications) {
                byte[] response = null;
                CanAddress outPut;
                // A functional request goes to the connection's functional address; without one
                // there is nowhere to send it, so null is returned without sending anything.
                if (definition.UseFunctionalRequest) {
                    if (UdsConfiguration.PassThruConnection.FunctionalRequestAddress != null) {
                        outPut = new CanAddress(UdsConfiguration.PassThruConnection.FunctionalRequestAddress);
                    } else {
                        return null;
                    }
                } else {
                    outPut = new CanAddress(definition.PhysicalRequestCanIdSize, definition.OutgoingRequestAddress);
                }

                PassThruMessage msgToSend = CreateUdsReadDataByIdentifierRequest(outPut, definition.DidValue);

                J2534MessageReader reader = InternalSendMessage(msgToSend, 150, 150, logCommunications, true, true);
                PassThruMessage? tmpMsg;
                UdsDidResponseData udsDidResponse = null;
                // Reads replies until one parses as a single UDS DID response for the requested
                // DID; other replies are skipped.
                while ((tmpMsg = reader.ReadMessage()).HasValue) {
                    // For physical requests, replies from any CAN ID other than the expected
                    // response address are ignored.
                    if (definition.UsePhysicalRequest 
                        && tmpMsg.Value.ReceivedMessageCanId != definition.IncomingResponseAddress) {
                        continue;
                    }

                    udsDidResponse = tmpMsg.Value.GetSingleUdsDidResponseValue();
                    if (udsDidResponse != null && udsDidResponse.Did == definition.DidValue) {
                        // It may be for a different DID than what we ask for.  Check that the DID matches what we asked for.
                        break;
                    }
                }

                // tmpMsg has a value only when the loop broke on a matching DID, so udsDidResponse
                // is set here; when the reader runs out first, null is returned.
                if (tmpMsg.HasValue) {
                    // The response bytes are copied so the caller gets its own array.
                    response = ArrayTools.Copy(udsDidResponse.ResponseData);
                }

                return response;
        }

        /// <summary>
        /// This protocol answers no OBD-II PID requests, so both PID hooks return null.
        /// </summary>
        internal override byte[] GetObdiiPidResponse(PassThruMessage msg) {
            return null;
        }

        internal override PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte testModeToUse, byte pidToUse, bool allowPidRedirection) {
            return null;
        }

        /// <summary>
        /// Maps the evaluation error to a short log text. Errors not listed here give "Unknown.",
        /// and only the insufficient-data case includes the received length, e.g. "Received UDS
        /// response data insufficient (2 bytes).".
        /// </summary>
        private static string deriveLogInterpretationOutcomeMessage(EvaluatedDidResponse evaluationResult, int receivedResponseArrayLength) {
            string messageToDisplay = "Unknown.";
            switch (evaluationResult.Error) {
                case DidEvaluationError.Successful: 
                    messageToDisplay = "Success.";
                    break;
                case DidEvaluationError.ExpressionNotUnderstood: 
                    messageToDisplay = "Advanced formula not understood.";
                    break;
                case DidEvaluationError.SizeOfReceivedResponseDataInsufficient:
                    messageToDisplay = string.Format("Received UDS response data insufficient ({0} bytes).", receivedResponseArrayLength);
                    break;
                case DidEvaluationError.DeclaredSizeInBytesInsufficient:
                    messageToDisplay = "ValueInResponse definition declared data size insufficient.";
                    break;
                case DidEvaluationError.ExpressionEvaluationFailed:
                    messageToDisplay = "Advanced formula evaluation failed.";
                    break;
                case DidEvaluationError.OverflowOccurred:
                    messageToDisplay = "Overflow occurred during advanced formula evaluation.";
                    break;
                case DidEvaluationError.ResponseDataWasNull:
                    messageToDisplay = "No response data available to evaluate";
                    break;
                case DidEvaluationError.ScalingExpressionNotUnderstood:
                    messageToDisplay = "Scaling formula not understood.";
                    break;
                case DidEvaluationError.OverflowOccurredDuringScaling:
                    messageToDisplay = "Overflow occurred during scaling formula evaluation.";
                    break;
                case DidEvaluationError.ScalingExpressionEvaluationFailed:
                    messageToDisplay = "Scaling formula evaluation failed.";
                    break;
            }

            return messageToDisplay;
        }

        private static string beginVinAcquisitionProcess(EvaluatedDidResponse evaluated) {
            string vin = null;

            // Trailing characters with code 32 or below, such as padding spaces or zero bytes, are
            // trimmed before validation so they do not count against the VIN length.
            VinValidator validator = new VinValidator(evaluated.ToString().TrimEnd(c => c <= 32));
            // An invalid VIN is only logged and null is returned, so callers keep looking or keep
            // their previous value.
            if (validator.IssuesDetected) {
                string message = deriveVinDiscardedMessage(validator);
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Warning, message, true);
            } else {
                vin = validator.Vin;
            }

            return vin;
        }

        private static ObdiiBase<double> deriveAndStoreMessageForResponse(EvaluatedDidResponse evaluated, ValueInDidResponse definition, ref string needVin) {
            ObdiiBase<double> outputPid = null;
            // Type names are compared after removing whitespace and upper-casing, so "Engine RPM"
            // matches ENGINERPM.
            string definitionType = definition.Type.RemoveWhitespace().ToUpperInvariant();

            if (definitionType == "ENGINERPM") {
                // Builds a raw OBD-II engine speed reply in which the two data bytes hold RPM
                // times 4, clamped to 0..65535. Example: 1500 rpm gives 6000 = 0x1770, i.e. bytes
                // 0x17 and 0x70, and InterpretRawResponseData decodes it back.
                ushort value = (ushort)(evaluated.AsNumericValue * 4d).Round().ClampToUInt16Range();
                var rpm = new ObdiiRpm();
                byte[] result = { rpm.TestModeInResponseMessage, rpm.Pid, value.HighByte(), value.LowByte() };
                rpm.InterpretRawResponseData(result);
                outputPid = rpm;
            }

            // A valid VIN is passed out through needVin rather than as a returned value, and an
            // invalid one leaves needVin unchanged.
            if (definitionType == "VIN") {
                string vin = beginVinAcquisitionProcess(evaluated);
                if (vin != null) {
                    needVin = vin;
                }
            }

            if (definitionType == "ROADSPEED" || definitionType == "VEHICLESPEED") {
                // Units are reduced to their letters before matching; units other than KPH, KMPH
                // or MPH produce no speed value and null is returned.
                string units = definition.Units.RemoveAllWhere(c => c.IsNotAToZ()).ToUpperInvariant();
                var isKph = units == "KPH" || units == "KMPH";
                var isMph = units == "MPH";
                if (isKph || isMph) {
                    double value = evaluated.AsNumericValue;
                    double kph = isKph ? value : value.ConvertMphToKph();

                    var rs = new ObdiiVehicleSpeed(RoadSpeedUnits.Kph);
                    // Speed is always encoded in km/h in one byte, rounded and clamped to 0..255,
                    // so 130.6 gives 131 and 300 gives 255.
                    byte[] result = { rs.TestModeInResponseMessage, rs.Pid, (byte)kph.Round().ClampToByteRange() };
                    rs.InterpretRawResponseData(result);
                    outputPid = rs;
                }
            }

            return outputPid;
        }

        /// <summary>
        /// Builds the discard message from the validator's flags. With both flags set it ends "VIN
        /// was invalid (contained disallowed characters, was of incorrect length)."; with neither
        /// set it ends "VIN was invalid.".
        /// </summary>
        private static string deriveVinDiscardedMessage(VinValidator validator) {
            var reasonsInvalid = new List<string>(2);
            if (validator.ContainsDisallowedCharacters) {
                reasonsInvalid.Add("contained disallowed characters");
            }

            if (validator.HasIncorrectLength) {
                reasonsInvalid.Add("was of incorrect length");
            }

            string vinInvalidContext = "VIN was invalid";
            if (reasonsInvalid.Count > 0) {
                vinInvalidContext += " (" + reasonsInvalid.Join(", ") + ")";
            }

            vinInvalidContext += ".";

            return "Received VIN discarded (\"" + validator.Vin + "\"). " + vinInvalidContext;
        }

        /// <summary>
        /// Scans forward from the character after the letter over whitespace only; reaching '['
        /// clears formulaConfirmed, and any other character or the end of the string leaves it
        /// unchanged.
        /// </summary>
        private static void skipSpaces(string formula, int indexOfTestLetter, ref bool formulaConfirmed) {
            int indexOfNextPossibleBracket = indexOfTestLetter;
            while (indexOfNextPossibleBracket < formula.Length) {
                char c = formula[indexOfNextPossibleBracket];
                if (c == '[') {
                    formulaConfirmed = false;
                    break;
                }

                if (!CharTools.IsWhiteSpace(c)) {
                    break;
                }

                indexOfNextPossibleBracket++;
            }
        }

        /// <summary>
        /// Adds one accepted-messages filter per DID definition that uses physical requests, built
        /// from its response address, request address and CAN ID size; other definitions add
        /// nothing.
        /// </summary>
        private void initFiltersListForFunctionalModeOperation(List<AcceptedMessagesFilter> filters) {
            foreach (DidDefinition definition in UdsConfiguration.UdsProtocol.DidDefinitions) {
                if (!definition.UsePhysicalRequest) {
                    continue;
                }

                var physical = new AcceptedMessagesFilter(definition.IncomingResponseAddress, definition.OutgoingRequestAddress, definition.PhysicalRequestCanIdSize);
                filters.Add(physical);
            }
        }

        /// <summary>
        /// Logging is allowed the first time a value definition is seen, and after that only once a
        /// full interval has passed. With the one-minute interval, a value logged at t=0s is
        /// skipped at t=40s and logged again at t=60s.
        /// </summary>
        private bool determineIfAppropriateToLog(ValueInDidResponse definition, DateTimeOffset whenTheValueBeingParsedOccurred) {
            bool loggingAppropriate = true;
            if (didValueLastLoggedTimestamps.TryGetValue(definition, out DateTimeOffset lastUpdated)) {
                loggingAppropriate = (whenTheValueBeingParsedOccurred - lastUpdated) >= logInterval;
            }

            return loggingAppropriate;
        }

        private void logDidResponseInterpretation(DidDefinition didDef, ValueInDidResponse definition, EvaluatedDidResponse evaluated, int receivedResponseArrayLength) {
            DateTimeOffset now = DateTimeOffset.UtcNow;

            if (determineIfAppropriateToLog(definition, now)) {
                // The timestamp is stored before the message is written, so every outcome,
                // failures included, counts toward the interval.
                didValueLastLoggedTimestamps[definition] = now;

                string messageToDisplay = deriveLogInterpretationOutcomeMessage(evaluated, receivedResponseArrayLength);
                if (evaluated.EvaluatedSuccessfully) {
                    // String values are logged in quotes so leading or trailing spaces stay
                    // visible.
                    if (evaluated.Value is string) {
                        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("DID request {0}, interpreting {1} value - {2}.  Value = \"{3}\"", didDef.DidValue, definition.Name, messageToDisplay, evaluated), true);
                    } else {
                        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("DID request {0}, interpreting {1} value - {2}.  Value = {3}", didDef.DidValue, definition.Name, messageToDisplay, evaluated), true);
                    }
                } else {
                    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("DID request {0}, interpreting {1} value - {2}", didDef.DidValue, definition.Name, messageToDisplay), true);
                }
            }
        }

        /// <summary>
        /// Polls every enabled DID definition marked for periodic sending and returns the engine
        /// speed and road speed values built from the replies. vin starts as an empty string and is
        /// replaced only by a valid VIN, and a later valid VIN overwrites an earlier one.
        /// </summary>
        public IEnumerable<ObdiiBase<double>> SendAnyDidRequests(bool logCommunications, out string vin)
        {
            var list = new List<ObdiiBase<double>>();
            vin = string.Empty;

            foreach (DidDefinition didDef in UdsConfiguration.UdsProtocol.DidDefinitions) {
                if (!(didDef.Enabled && didDef.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.Periodically))) {
                    continue;
                }

                // A null response means the request could not be sent or no matching reply
                // arrived, so that definition adds nothing.
                byte[] response = SendDidRequest(didDef, logCommunications);
                if (response != null) {
                    foreach (ValueInDidResponse definition in didDef.ValuesInResponse) {
                        EvaluatedDidResponse evaluated = definition.EvaluateDidResponse(response);

                        logDidResponseInterpretation(didDef, definition, evaluated, response.Length);

                        // Failed evaluations are still logged above, but they produce no value.
                        if (evaluated.EvaluatedSuccessfully) {
                            ObdiiBase<double> pid = deriveAndStoreMessageForResponse(evaluated, definition, ref vin);
                            if (pid != null) {
                                list.Add(pid);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Tries each enabled DID definition marked for sending when required and returns the first
        /// valid VIN found, or null if none is found.
        /// </summary>
        public override string AcquireVin() {
            string vin = null;
            foreach (DidDefinition didDef in UdsConfiguration.UdsProtocol.DidDefinitions) {
                if (!(didDef.Enabled && didDef.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.WhenRequired))) {
                    continue;
                }

                // Definitions without a VIN value are skipped before anything is sent, so no
                // request goes out for them.
                ValueInDidResponse[] valuesToTest = didDef.ValuesInResponse.Where(d => d.Type.RemoveWhitespace().Equals("VIN", StringComparison.InvariantCultureIgnoreCase)).ToArray();
                if (valuesToTest.Length == 0) {
                    continue;
                }

                // Communications are always logged here, unlike periodic polling, where the caller
                // decides.
                byte[] response = SendDidRequest(didDef, true);
                if (response != null) {
                    foreach (ValueInDidResponse definition in valuesToTest) {
                        EvaluatedDidResponse evaluated = definition.EvaluateDidResponse(response);

                        logDidResponseInterpretation(didDef, definition, evaluated, response.Length);

                        if (evaluated.EvaluatedSuccessfully) {
                            vin = beginVinAcquisitionProcess(evaluated);
                            if (vin != null) {
                                return vin;
                            }
                        }
                    }
                }
            }

            return vin;
        }
    }
}
