/*
 * Turns a pair of address texts into a sequence of AcceptedMessagesFilter values. Reset parses
 * each text into a HexCounterSequence: either a marked range, written as hex digits around a
 * parenthesized "start to end" part, or otherwise a single value. MoveNext then walks both
 * sequences together through Increment_position. Return_next_combination builds a filter from the
 * current hex text of each, and positions whose text does not parse are skipped. If either text
 * fails to parse, MoveNext always returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using QuavoRix;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public sealed class FlowControlFilterRangeEnumerator : IEnumerator<AcceptedMessagesFilter>
    {
        bool _successfullyParsedRange;
        HexCounterSequence _acceptedResponseAddresses;
        HexCounterSequence _flowControlAddresses;
        readonly string _acceptedResponseAddressesRaw;
        readonly string _flowControlAddressesRaw;
        readonly CanIdSize _idSize;
        AcceptedMessagesFilter _current;

        public FlowControlFilterRangeEnumerator(string acceptedResponseAddresses, string flowControlAddresses, CanIdSize canIdSize)
        {
            _acceptedResponseAddressesRaw = acceptedResponseAddresses;
            _flowControlAddressesRaw = flowControlAddresses;
            _idSize = canIdSize;
            Reset();
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        public AcceptedMessagesFilter Current
        {
            get { return _current; }
            private set { _current = value; }
        }

        private bool CurrentIsNull
        {
            get { return this.Current == null; }
        }

        /// <summary>
        /// There is nothing to release; the enumerator holds only parsed counters.
        /// </summary>
        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            if (_successfullyParsedRange == false)
                return false;

            // A null Current marks the first call, so the starting position is tried before
            // advancing. Later calls advance first, so the previous filter is not repeated.
            if (this.CurrentIsNull)
            {
                do
                {
                    if (Return_next_combination())
                        return true;
                }
                while (Increment_position());

                return false;
            }

            // Increment to next position.
            do
            {
                // Stops when the counters run out, and otherwise keeps advancing past positions
                // whose text does not parse as hex.
                if (Increment_position() == false)
                    return false;
            }
            while (Return_next_combination() == false);
            return true;
        }

        public void Reset()
        {
            // Re-parsing restarts both counters at their start values. The && short-circuit leaves
            // the flow-control text unparsed when the first text fails.
            _successfullyParsedRange = TryParseIdSerie(_acceptedResponseAddressesRaw, out _acceptedResponseAddresses);
            _successfullyParsedRange = _successfullyParsedRange && TryParseIdSerie(_flowControlAddressesRaw, out _flowControlAddresses);
        }

        private static bool TryParseIdSerie(string serieRaw, out HexCounterSequence output)
        {
            bool parsed = false;
            output = null;

            // Lower-casing lets the "0x" prefix and the "to" separator match in any case; text
            // without the prefix is rejected.
            serieRaw = serieRaw.Trim().ToLowerInvariant();
            if (serieRaw.StartsWith("0x"))
            {
                serieRaw = serieRaw.Substring("0x".Length);
                int indexOfParenthesisOpen = serieRaw.IndexOf('(');
                int indexOfParenthesisClose = serieRaw.LastIndexOf(')');

                // Check if range or single number.
                if (indexOfParenthesisOpen >= 0 && indexOfParenthesisClose >= 0 && indexOfParenthesisClose > indexOfParenthesisOpen)
                {
                    // Example: "0x7E(8 to F)" becomes prefix "7e", an empty suffix and inner text
                    // "8 to f".
                    output = new HexCounterSequence
                    {
                        IsMarked = true,
                        Prefix = serieRaw.Substring(0, indexOfParenthesisOpen).Trim(),
                        Suffix = serieRaw.Substring(indexOfParenthesisClose + 1).Trim()
                    };
                    string[] rangeStrings = serieRaw.Substring(indexOfParenthesisOpen + 1, indexOfParenthesisClose - indexOfParenthesisOpen - 1).Trim().Split(_rangeSeparator, StringSplitOptions.None);
                    // Exactly one separator is required; anything else leaves parsed false.
                    if (rangeStrings.Length == 2)
                    {
                        string firstRangeString = rangeStrings[0].Trim();
                        string secondRangeString = rangeStrings[1].Trim();
                        int endOfRange = 0;
                        int startOfRange;
                        if (int.TryParse(firstRangeString, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out startOfRange)
                            && int.TryParse(secondRangeString, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out endOfRange))
                        {
                            output.StartValue = startOfRange;
                            output.EndValue = endOfRange;
                            output.CurrentValue = startOfRange;
                            // Continuing the example, start 8 and end 15 give one hex digit and
                            // step +1, while "0x7E(F to 8)" gives step -1 and counts down.
                            output.HexDigitCount = Math.Max(firstRangeString.Length, secondRangeString.Length);
                            output.Step = startOfRange <= endOfRange ? 1 : -1;
                            parsed = true;
                        }
                    }
                }
                else
                {
                    output = HexCounterSequence.Create(serieRaw);
                    parsed = true;
                }
            }
            // Discards the partly built sequence when the range bounds could not be read.
            if (parsed == false)
                output = null;
            return parsed;
        }

        private bool Return_next_combination()
        {
            // FullText supplies the current address text of each sequence, and both must parse as
            // hex for a filter to be produced.
            string currentAcceptedResponseAddressRaw = _acceptedResponseAddresses.FullText;
            string currentFlowControlAddressRaw = _flowControlAddresses.FullText;

            int currentAcceptedResponseAddress = 0;
            int currentFlowControlAddress = 0;
            if (int.TryParse(currentAcceptedResponseAddressRaw, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out currentAcceptedResponseAddress)
                && int.TryParse(currentFlowControlAddressRaw, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out currentFlowControlAddress))
            {
                var filter = new AcceptedMessagesFilter(currentAcceptedResponseAddress, currentFlowControlAddress, _idSize);
                this.Current = filter;
                return true;
            }
            return false;
        }

        private bool Increment_position()
        {
            // Both sequences advance together. When exactly one is marked as a range and their
            // Advance results differ, the unmarked one is reset and counted as still running, so
            // it repeats alongside the marked one. When both are marked, they step in unison and
            // stop as soon as either Advance returns false.
            bool acceptedResponseAddressesNotOver = _acceptedResponseAddresses.Advance();
            bool flowControlAddressesNotOver = _flowControlAddresses.Advance();
            bool move_incremental = acceptedResponseAddressesNotOver != flowControlAddressesNotOver;
            bool moveNotZeroChange = _acceptedResponseAddresses.IsMarked != _flowControlAddresses.IsMarked;
            if (move_incremental && moveNotZeroChange)
            {
                if (_acceptedResponseAddresses.IsMarked)
                {
                    _flowControlAddresses.Reset();
                    flowControlAddressesNotOver = true;
                }
                else
                {
                    _acceptedResponseAddresses.Reset();
                    acceptedResponseAddressesNotOver = true;
                }
            }
            return acceptedResponseAddressesNotOver && flowControlAddressesNotOver;
        }

        /// <summary>
        /// This is matched against lower-cased text, so "TO" in the input works too.
        /// </summary>
        private static readonly string[] _rangeSeparator = new[] { "to" };
    }
}
