/*
 * Describes one value inside a diagnostic DID response, read from a definition-tree node, and
 * turns raw response bytes into a number or text. The constructor parses the node's settings and,
 * when no formula is supplied, builds one from the size, sign, bit and byte-order settings.
 * Evaluation compiles an advanced formula and an optional scaling formula with Flee on first use.
 * It loads response bytes into the advanced formula's variables, evaluates it and passes the
 * result through the scaling formula. With no formula, the bytes are returned as ASCII text.
 * Failures come back as an EvaluatedDidResponse carrying an error code instead of an exception.
 */
using Flee.PublicTypes;
using QuavoRix;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
    public class ValueInDidResponse
    {
        private const string EnUs = "en-US";
        private readonly int _startByteOffsetInt;
        /// <summary>
        /// Set on the first CompileAdvancedFormula call even if compilation fails, so the formula
        /// is compiled at most once per instance. _isScalingCompiled does the same for the scaling
        /// formula.
        /// </summary>
        private bool _isCompiled = false;
        private ExpressionContext _advancedFormulaExpressionContext;
        private string[] _variablesUsedInAdvancedFormula;
        private IDynamicExpression _advancedFormulaCompiled;
        /// <summary>
        /// True after a failed compile. ExecuteAdvancedFormula then returns ExpressionNotUnderstood
        /// without touching the variable list or compiled expression, both of which are null in
        /// that case.
        /// </summary>
        private bool _advancedFormulaNotUnderstood = false;
        private bool _isScalingCompiled = false;
        private ExpressionContext _scalingFormulaExpressionContext;
        private string[] _variablesUsedInScalingFormula;
        private IDynamicExpression _scalingFormulaCompiled;
        private bool _scalingFormulaNotUnderstood = false;
        private readonly NamedNode _associatedNode;
        private readonly string _name;
        /// <summary>
        /// Null when the node has no SizeInBytes. Byte indexes used by the advanced formula are
        /// then not bounded by a declared size, and raw text runs to the end of the response.
        /// </summary>
        private readonly int? _sizeInBytes;
        private readonly string _userSpecifiedAdvancedFormula;
        private readonly string _automaticallyGeneratedAdvancedFormula;
        private readonly string _units;
        private readonly CultureInfo _userSpecifiedAdvancedFormulaCulture;
        private readonly CultureInfo _scalingFormulaCulture;
        private readonly CultureInfo _automaticallyGeneratedAdvancedFormulaCulture;
        private string _type;

        // ReSharper disable once SuggestBaseTypeForParameter
        public ValueInDidResponse(NamedNode valueInResponseNode)
        {
            _associatedNode = valueInResponseNode;

            ChildNodes childNodes = valueInResponseNode.ChildNodes;
            _name = childNodes.GetNodeValue("Name") ?? String.Empty;
            // A missing offset means 0, while a negative or unparseable one makes the definition
            // invalid.
            var startByteOffset = childNodes.GetNodeValue("StartByteOffset") ?? "0";
            if (!startByteOffset.TryParseHexOrDecimal(out _startByteOffsetInt) || _startByteOffsetInt < 0)
            {
                throw new VehicleTypeDefinitionInvalidException("Start byte offset not understood: " +
                                                                startByteOffset + ".");
            }

            _sizeInBytes = null;
            var sizeInBytes = childNodes.GetNodeValue("SizeInBytes");
            if (sizeInBytes != null)
            {
                int tmpSizeInBytes;
                if (!sizeInBytes.TryParseHexOrDecimal(out tmpSizeInBytes))
                {
                    throw new VehicleTypeDefinitionInvalidException("Size in bytes not understood: " + sizeInBytes + ".");
                }
                _sizeInBytes = tmpSizeInBytes;
            }

            // AdvancedFormula takes precedence, and Formula is read only when it is absent.
            _userSpecifiedAdvancedFormula = childNodes.GetNodeValue("AdvancedFormula") ?? childNodes.GetNodeValue("Formula");
            _units = childNodes.GetNodeValue("Units") ?? String.Empty;
            Type = childNodes.GetNodeValue("Type") ?? String.Empty;

            _userSpecifiedAdvancedFormulaCulture = null;
            // A culture is set only when a formula was given, defaulting to en-US.
            // AdvancedFormulaCulture wins over the shared FormulaCulture, and an unknown culture
            // name is rethrown as a definition error.
            if (UserSpecifiedAdvancedFormula != null)
            {
                _userSpecifiedAdvancedFormulaCulture = new CultureInfo(EnUs);
                var cultureName = childNodes.GetNodeValue("AdvancedFormulaCulture") ??
                                  childNodes.GetNodeValue("FormulaCulture");
                if (cultureName != null)
                {
                    try
                    {
                        _userSpecifiedAdvancedFormulaCulture = new CultureInfo(cultureName.Trim());
                    }
                    catch (CultureNotFoundException)
                    {
                        throw new VehicleTypeDefinitionInvalidException("Formula culture not supported: " +
                                                                        cultureName + ".");
                    }
                }
            }

            string sByteOrder = childNodes.GetNodeValue("ByteOrder");
            ByteOrder = ParseByteOrderString(sByteOrder);

            // Unlike the offset and size, BitPosition, NumberOfBits and Signed are skipped without
            // an error when they can't be parsed, leaving the property null.
            string bitPosition = childNodes.GetNodeValue("BitPosition");
            if (bitPosition != null)
            {
                int tmp;
                if (Int32Tools.TryParseAsInt32(bitPosition.RemoveWhitespace(), out tmp))
                {
                    BitPosition = tmp;
                }
            }

            string numberOfBits = childNodes.GetNodeValue("NumberOfBits");
            if (numberOfBits != null)
            {
                int tmp;
                if (Int32Tools.TryParseAsInt32(numberOfBits.RemoveWhitespace(), out tmp))
                {
                    NumberOfBits = tmp;
                }
            }

            string signed = childNodes.GetNodeValue("Signed");
            if (signed != null)
            {
                bool tmp;
                if (BooleanTools.TryParseAsBoolean(signed.RemoveWhitespace(), out tmp))
                {
                    Signed = tmp;
                }
            }

            // This culture must be set before BuildFormula runs, because the generated formula
            // uses its list separator and number formatting. SizeInBytes, ByteOrder, BitPosition,
            // NumberOfBits and Signed must be set first for the same reason. BuildFormula can
            // throw, which fails construction.
            _automaticallyGeneratedAdvancedFormulaCulture = new CultureInfo(EnUs);
            if (UserSpecifiedAdvancedFormula == null)
            {
                _automaticallyGeneratedAdvancedFormula = BuildFormula();
            }

            // The scaling formula is independent of the advanced one. Its culture falls back from
            // ScalingFormulaCulture to FormulaCulture and then to en-US.
            _scalingFormula = childNodes.GetNodeValue("ScalingFormula");

            _scalingFormulaCulture = null;
            if (ScalingFormula != null)
            {
                _scalingFormulaCulture = new CultureInfo(EnUs);

                var cultureName = childNodes.GetNodeValue("ScalingFormulaCulture") ??
                                  childNodes.GetNodeValue("FormulaCulture");
                if (cultureName != null)
                {
                    try
                    {
                        _scalingFormulaCulture = new CultureInfo(cultureName.Trim());
                    }
                    catch (CultureNotFoundException)
                    {
                        throw new VehicleTypeDefinitionInvalidException(String.Format("Formula culture not supported: {0}.", cultureName));
                    }
                }
            }
        }

        public NamedNode AssociatedNode
        {
            get { return _associatedNode; }
        }


        public string Name
        {
            get { return _name; }
        }

        public int StartByteOffset
        {
            get { return _startByteOffsetInt; }
        }

        public int? SizeInBytes
        {
            get { return _sizeInBytes; }
        }


        public string UserSpecifiedAdvancedFormula
        {
            get { return _userSpecifiedAdvancedFormula; }
        }

        public string AutomaticallyGeneratedAdvancedFormula
        {
            get { return _automaticallyGeneratedAdvancedFormula; }
        }

        public string Units
        {
            get { return _units; }
        }

        public CultureInfo UserSpecifiedAdvancedFormulaCulture
        {
            get { return _userSpecifiedAdvancedFormulaCulture; }
        }

        public CultureInfo ScalingFormulaCulture
        {
            get { return _scalingFormulaCulture; }
        }

        public CultureInfo AutomaticallyGeneratedAdvancedFormulaCulture
        {
            get { return _automaticallyGeneratedAdvancedFormulaCulture; }
        }

        /// <summary>
        /// Returns the culture belonging to whichever formula AdvancedFormula returns, so the
        /// formula text and its parse culture stay paired.
        /// </summary>
        public CultureInfo AdvancedFormulaCulture
        {
            get
            {
                if (UserSpecifiedAdvancedFormula == null)
                {
                    return AutomaticallyGeneratedAdvancedFormulaCulture;
                }

                return UserSpecifiedAdvancedFormulaCulture;
            }
        }

        /// <summary>
        /// A user formula wins. The generated one is null when SizeInBytes or Signed was missing or
        /// the size was outside 1 to 26, in which case evaluation falls back to text.
        /// </summary>
        public string AdvancedFormula
        {
            get { return UserSpecifiedAdvancedFormula ?? AutomaticallyGeneratedAdvancedFormula; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public QuavoRix.ByteOrder? ByteOrder { get; private set; }
        public int? BitPosition { get; private set; }
        public int? NumberOfBits { get; private set; }
        public bool? Signed { get; private set; }
        private readonly string _scalingFormula;

        public string ScalingFormula
        {
            get { return _scalingFormula; }
        }

        /// <summary>
        /// Whitespace is removed and case ignored, so "Big Endian" maps to HighToLow and "little
        /// endian" to LowToHigh. Null or any other spelling yields null, which BuildFormula treats
        /// as HighToLow.
        /// </summary>
        private static QuavoRix.ByteOrder? ParseByteOrderString(string s)
        {
            QuavoRix.ByteOrder? retVal = null;
            if (s != null)
            {
                switch (s.RemoveWhitespace()
                    .ToUpperInvariant())
                {
                    case "HIGHTOLOW":
                        retVal = QuavoRix.ByteOrder.HighToLow;
                        break;
                    case "LOWTOHIGH":
                        retVal = QuavoRix.ByteOrder.LowToHigh;
                        break;
                    case "BIGENDIAN":
                        retVal = QuavoRix.ByteOrder.HighToLow;
                        break;
                    case "LITTLEENDIAN":
                        retVal = QuavoRix.ByteOrder.LowToHigh;
                        break;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Names come from UdsIso15765.ExtractVariableNamesFromFormula and are converted to
        /// strings. ExecuteAdvancedFormula uses the first character of each name to pick a byte
        /// index.
        /// </summary>
        public static string[] DetectVariablesUsedInFormula(string formula)
        {
            IEnumerable<string> results = Velbebex.Automotive.OBD.J2534.Protocols.UdsIso15765.ExtractVariableNamesFromFormula(formula)
                .Select(x => x.ToString());
            return results.ToArray();
        }

        /// <summary>
        /// Giving each name a double value before compiling lets Flee resolve it as a double
        /// variable. The values are overwritten before every evaluation.
        /// </summary>
        public static void SetAllVariablesToZeroInExpressionContext(ExpressionContext expressionContext,
            string[] variableNames)
        {
            foreach (var s in variableNames)
            {
                expressionContext.Variables[s] = 0.0;
            }
        }

        public static ExpressionContext CreateFleeExpressionContextWithOurPreferredSettings(
            CultureInfo formulaCulture)
        {
            // Checked arithmetic makes overflow throw OverflowException, which the evaluation
            // methods turn into overflow error codes. IntegersAsDoubles keeps integer literals in
            // double arithmetic alongside the byte variables, and names match regardless of case.
            var ctx = new ExpressionContext
            {
                Options =
                {
                    ParseCulture = formulaCulture,
                    CaseSensitive = false,
                    Checked = true,
                    IntegersAsDoubles = true,
                    RealLiteralDataType = RealLiteralDataType.Double,
                    StringComparison = StringComparison.OrdinalIgnoreCase
                }
            };
            // Importing these types lets formulas call their public static methods without a type
            // prefix.
            ctx.Imports.AddType(typeof (AdditionalFunctionsAvailableInDidResponseAdvancedFormulas));
            ctx.Imports.AddType(typeof (Math));
            // This allows literals such as .5, and the parser has to be recreated for the changed
            // option to take effect.
            ctx.ParserOptions.RequireDigitsBeforeDecimalPoint = false;
            ctx.ParserOptions.RecreateParser();
            return ctx;
        }


        public void CompileAdvancedFormula()
        {
            if (_isCompiled)
            {
                return;
            }
            // The flag is set before compiling so that a failing formula is traced once and not
            // recompiled on every evaluation.
            _isCompiled = true;
            _advancedFormulaNotUnderstood = false;

            // AdvancedFormula may be the generated formula, so user-written and built formulas
            // take the same path.
            var formula = AdvancedFormula;
            if (formula != null)
            {
                try
                {
                    _variablesUsedInAdvancedFormula = DetectVariablesUsedInFormula(formula);
                    _advancedFormulaExpressionContext =
                        CreateFleeExpressionContextWithOurPreferredSettings(AdvancedFormulaCulture);
                    // Names are detected and defined in the context before CompileDynamic, since
                    // compiling needs every name to resolve.
                    SetAllVariablesToZeroInExpressionContext(
                        _advancedFormulaExpressionContext,
                        _variablesUsedInAdvancedFormula);
                    _advancedFormulaCompiled = _advancedFormulaExpressionContext.CompileDynamic(formula);
                }
                catch (Exception)
                {
                    // Any failure, including one during variable detection, leaves all three
                    // members null and sets the flag, so evaluation reports
                    // ExpressionNotUnderstood.
                    Tracer.WriteLine(TraceLevel.Warning,
                        "Advanced expression not understood (" + Name + "): " + formula, true);
                    _advancedFormulaNotUnderstood = true;
                    _advancedFormulaExpressionContext = null;
                    _variablesUsedInAdvancedFormula = null;
                    _advancedFormulaCompiled = null;
                }
            }
            else
            {
                _advancedFormulaExpressionContext = null;
                _variablesUsedInAdvancedFormula = null;
                _advancedFormulaCompiled = null;
            }
        }

        /// <summary>
        /// Mirrors CompileAdvancedFormula with its own flag and context. A missing scaling formula
        /// leaves _scalingFormulaCompiled null, which EvaluateScalingFormula treats as
        /// pass-through.
        /// </summary>
        public void CompileScalingFormula()
        {
            if (_isScalingCompiled)
            {
                return;
            }
            _isScalingCompiled = true;
            _scalingFormulaNotUnderstood = false;

            if (ScalingFormula != null)
            {
                try
                {
                    _variablesUsedInScalingFormula = DetectVariablesUsedInFormula(ScalingFormula);
                    _scalingFormulaExpressionContext = CreateFleeExpressionContextWithOurPreferredSettings(ScalingFormulaCulture);
                    SetAllVariablesToZeroInExpressionContext(
                        _scalingFormulaExpressionContext,
                        _variablesUsedInScalingFormula);
                    _scalingFormulaCompiled = _scalingFormulaExpressionContext.CompileDynamic(ScalingFormula);
                }
                catch
                {
                    Tracer.WriteLine(TraceLevel.Warning,
                        "Scaling expression not understood (" + Name + "): " + ScalingFormula, true);
                    _scalingFormulaNotUnderstood = true;
                    _scalingFormulaExpressionContext = null;
                    _variablesUsedInScalingFormula = null;
                    _scalingFormulaCompiled = null;
                }
            }
            else
            {
                _scalingFormulaExpressionContext = null;
                _variablesUsedInScalingFormula = null;
                _scalingFormulaCompiled = null;
            }
        }

        /// <summary>
        /// Both formulas are compiled here on first use, not in the constructor. Null data yields
        /// ResponseDataWasNull. A non-null AdvancedFormula, even one that failed to compile, takes
        /// the numeric path; otherwise the bytes are read as text.
        /// </summary>
        public EvaluatedDidResponse EvaluateDidResponse(byte[] responseData)
        {
            CompileAdvancedFormula();
            CompileScalingFormula();

            EvaluatedDidResponse evaluationResult;
            if (responseData != null)
            {
                if (AdvancedFormula != null)
                {
                    evaluationResult = ExecuteAdvancedFormula(responseData);
                }
                else
                {
                    evaluationResult = BuildStringFromRawBytes(responseData);
                }
            }
            else
            {
                evaluationResult = new EvaluatedDidResponse(0.0, DidEvaluationError.ResponseDataWasNull, this);
            }

            return evaluationResult;
        }


        private EvaluatedDidResponse ExecuteAdvancedFormula(byte[] responseData)
        {
            if (_advancedFormulaNotUnderstood)
            {
                return new EvaluatedDidResponse(0.0D, DidEvaluationError.ExpressionNotUnderstood, this);
            }

            // Make sure we have all the variables required for this formula, and
            //  that the source data is large enough
            foreach (string charAsStr in _variablesUsedInAdvancedFormula)
            {
                // Only reached with AdvancedFormula non-null, so the variable list exists unless
                // compilation failed, which returned above. The declared-size check uses the index
                // before the offset is added: with SizeInBytes 2, index 2 fails even when the
                // response is long enough.
                int variableIndex = charAsStr[0].ZeroBasedLetterIndex();

                if (SizeInBytes != null)
                {
                    if (variableIndex >= SizeInBytes.Value)
                    {
                        return new EvaluatedDidResponse(0.0D, DidEvaluationError.DeclaredSizeInBytesInsufficient, this);
                    }
                }

                // With StartByteOffset 3, index 1 reads responseData[4]. An index past the
                // received data returns SizeOfReceivedResponseDataInsufficient before anything is
                // evaluated.
                variableIndex += StartByteOffset;

                if (responseData.IndexIsInRange(variableIndex))
                {
                    // The compiled expression reads these values from the shared context, so all
                    // of them must be written before Evaluate. They persist until the next call
                    // overwrites them.
                    _advancedFormulaExpressionContext.Variables[charAsStr] = (double) responseData[variableIndex];
                }
                else
                {
                    return new EvaluatedDidResponse(0.0D, DidEvaluationError.SizeOfReceivedResponseDataInsufficient,
                        this);
                }
            }

            EvaluatedDidResponse evaluationResult;
            try
            {
                object value = _advancedFormulaCompiled.Evaluate();
                value = EvaluateScalingFormula(value, out evaluationResult);
                // A non-null evaluationResult from the scaling step carries its error. Otherwise
                // the advanced value, scaled if a scaling formula exists, is the result.
                evaluationResult = evaluationResult ??
                                   new EvaluatedDidResponse(value, DidEvaluationError.Successful, this);
            }
            catch (OverflowException)
            {
                // This is caught ahead of the general handler so overflow gets its own code
                // instead of ExpressionEvaluationFailed.
                evaluationResult = new EvaluatedDidResponse(0.0D, DidEvaluationError.OverflowOccurred, this);
            }
            catch (Exception)
            {
                evaluationResult = new EvaluatedDidResponse(0.0D, DidEvaluationError.ExpressionEvaluationFailed, this);
            }

            return evaluationResult;
        }

        /// <summary>
        /// Returns the input unchanged when there is no compiled scaling formula. The out parameter
        /// stays null on success and otherwise holds an error result, and the caller then ignores
        /// the returned value.
        /// </summary>
        private object EvaluateScalingFormula(object valueFromInitialExpression, out EvaluatedDidResponse error)
        {
            object retVal = valueFromInitialExpression;
            error = null;

            if (_scalingFormulaNotUnderstood)
            {
                // A scaling formula that failed to compile is an error even though the advanced
                // formula evaluated.
                error = new EvaluatedDidResponse(0.0D, DidEvaluationError.ScalingExpressionNotUnderstood, this);
            }

            if (_scalingFormulaCompiled != null && error == null)
            {
                double dblValueFromInitialExpression =
                    AdditionalFunctionsAvailableInDidResponseAdvancedFormulas.Double(valueFromInitialExpression);

                try
                {
                    foreach (string s in _variablesUsedInScalingFormula)
                    {
                        // Every scaling variable gets the same value whatever its name: for a
                        // formula whose single variable is set to 200, the expression v*0.5-40
                        // yields 60.
                        _scalingFormulaExpressionContext.Variables[s] = dblValueFromInitialExpression;
                    }

                    retVal = _scalingFormulaCompiled.Evaluate();
                    // A scaled result is returned through the same Double conversion, while an
                    // unscaled one passes through as evaluated.
                    retVal = AdditionalFunctionsAvailableInDidResponseAdvancedFormulas.Double(retVal);
                }
                catch (OverflowException)
                {
                    error = new EvaluatedDidResponse(0.0D, DidEvaluationError.OverflowOccurredDuringScaling, this);
                }
                catch (Exception)
                {
                    error = new EvaluatedDidResponse(0.0D, DidEvaluationError.ScalingExpressionEvaluationFailed, this);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads from StartByteOffset up to the declared size, or to the end of the response when
        /// no size is set. Only bytes that the IsAscii check accepts are kept, so others are
        /// dropped rather than replaced.
        /// </summary>
        private EvaluatedDidResponse BuildStringFromRawBytes(byte[] responseData)
        {
            int upperLimitIndex;
            if (SizeInBytes != null)
            {
                // With offset 2 and size 4, bytes 2..5 are read. A response too short for that
                // range yields an error result.
                upperLimitIndex = StartByteOffset + SizeInBytes.Value - 1;
                if (upperLimitIndex >= responseData.Length)
                {
                    return new EvaluatedDidResponse(0.0D, DidEvaluationError.SizeOfReceivedResponseDataInsufficient, this);
                }
            }
            else
            {
                upperLimitIndex = responseData.LastIndex();
            }

            var sb = new StringBuilder(upperLimitIndex - StartByteOffset + 1);
            for (int i = StartByteOffset; i <= upperLimitIndex; i++)
            {
                // Each byte becomes the char with the same code.
                var ch = (char) responseData[i];
                if (ch.IsAscii())
                {
                    sb.Append(ch);

                }
            }
            return new EvaluatedDidResponse(sb.ToString(), DidEvaluationError.Successful, this);
        }

        /// <summary>
        /// Returns null, leaving the value to be read as text, unless SizeInBytes and Signed are
        /// both set and the size is 1 to 26, one variable name per byte. Invalid bit settings throw
        /// instead.
        /// </summary>
        private string BuildFormula()
        {
            string retVal = null;
            if (SizeInBytes != null && Signed != null)
            {
                int sizeInBytes = SizeInBytes.Value;
                if (!sizeInBytes.IsNotWithinRange(1, 26))
                {
                    int sizeInBits = sizeInBytes * 8;
                    int maximumBitIndex = sizeInBits - 1;

                    // With no byte order or bit position given, HighToLow and bit 0 are used.
                    QuavoRix.ByteOrder byteOrder = ByteOrder ?? QuavoRix.ByteOrder.HighToLow;

                    int bitPosition = BitPosition ?? 0;

                    if (bitPosition.IsNotWithinRange(0, maximumBitIndex))
                    {
                        throw new VehicleTypeDefinitionInvalidException(string.Format("Bit index must be between 0 and {0}.", maximumBitIndex));
                    }

                    int numberOfBits;
                    if (NumberOfBits != null)
                    {
                        numberOfBits = NumberOfBits.Value;
                    }
                    else
                    {
                        // Without NumberOfBits, an explicit BitPosition selects one bit; otherwise
                        // the whole value is taken, capped at 64. SizeInBytes 2 gives 16 bits, and
                        // SizeInBytes 10 gives 64.
                        numberOfBits = BitPosition != null ? 1 : (sizeInBits - bitPosition).ClampToMaximumValue(64);
                    }

                    if (numberOfBits.IsNotWithinRange(1, 64))
                    {
                        throw new VehicleTypeDefinitionInvalidException("Number of bits must be between 1 and 64 bits.");
                    }

                    // The last bit must still fit. With SizeInBytes 1 the highest index is 7, so
                    // position 5 with 4 bits (last bit 8) throws.
                    if ((bitPosition + numberOfBits - 1).IsNotWithinRange(0, maximumBitIndex))
                    {
                        throw new VehicleTypeDefinitionInvalidException(
                            "Specified number of bits combined with bit index is outside of valid range.");
                    }

                    var culture = AutomaticallyGeneratedAdvancedFormulaCulture;
                    // Arguments are separated by the culture's list separator (a comma for en-US),
                    // matching the culture Flee later parses this formula with.
                    char argumentSeparator = culture.TextInfo.ListSeparator.ToChar();

                    string func = (Signed.Value ? "BitsToSignedInteger" : "BitsToUnsignedInteger") + "(";

                    var sb = new StringBuilder(func).Append(bitPosition.ToString(culture))
                        .Append(argumentSeparator)
                        .Append(numberOfBits.ToString(culture));

                    // HighToLow lists byte names from index 0 upward and LowToHigh from the last
                    // index down. For 2 unsigned bytes with no bit settings the text starts
                    // BitsToUnsignedInteger(0,16, then gives the names for indexes 0 and 1, or 1
                    // and 0 for LowToHigh.
                    if (byteOrder == QuavoRix.ByteOrder.HighToLow)
                    {
                        for (int i = 0; i < sizeInBytes; i++)
                        {
                            sb.Append(argumentSeparator);
                            sb.Append(i.UppercaseLetterFromZeroBasedIndex());
                        }
                    }
                    else
                    {
                        for (int i = sizeInBytes - 1; i >= 0; i--)
                        {
                            sb.Append(argumentSeparator);
                            sb.Append(i.UppercaseLetterFromZeroBasedIndex());
                        }
                    }

                    sb.Append(')');
                    retVal = sb.ToString();
                }
            }

            return retVal;
        }
    }
}
