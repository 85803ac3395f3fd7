/*
 * Defines a user-configurable mode-1 OBD-II PID whose value comes from a text formula compiled
 * with Flee. The response bytes after the two header bytes are bound to the variables a through l.
 * The public constructor compiles the formula once and records the minimum response length implied
 * by the letters the formula uses. InterpretRawResponseData fills in the variables, evaluates the
 * formula, and records a result state and error; evaluation failures are caught rather than passed
 * on. CreateFromXml and SaveAsXml read and write the same ObdiiPid element layout. MinValue and
 * MaxValue evaluate throwaway copies fed all-zero and all-0xFF data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Flee.PublicTypes;
using QuavoRix;
using Velbebex.Automotive.Properties;
using Velbebex.Common;
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD.Commands
{
    public class ObdiiCustom : ObdiiBase<double>
    {
        #region Constants
        /// <summary>
        /// The number of formula variables (a through l), and also the number of bytes that
        /// MinValue and MaxValue feed in.
        /// </summary>
        private const        int    NumOfBytesInFormula     = 12;
        /// <summary>
        /// Header bytes that come before the first data byte, so response[2] binds to a.
        /// </summary>
        private const        int    NumNonResponseDataBytes = 2;
        /// <summary>
        /// Static, so it is shared by all instances and caps traced evaluation errors at 30 in
        /// total.
        /// </summary>
        private static       int    ErrorCount;
        private readonly     string _formula;
        private readonly     string _name;
        private readonly     byte   _pid;
        /// <summary>
        /// Response length in bytes, headers included, below which InterpretRawResponseData refuses
        /// to evaluate.
        /// </summary>
        private readonly     int    _minimumExpectedBytes;
        /// <summary>
        /// Set by WriteElements when it receives an odd number of arguments.
        /// </summary>
        private              bool   _isMissingValue;
        private              bool   _visibleInTimeDomainGraph        = true;
        private              ObdiiCustomResultState  _customResultState;
        private              Exception               _customResultError;
        /// <summary>
        /// Used to split the space-padded text built by ExtractAllVariableNamesFromFormula.
        /// </summary>
        private static readonly char[] WhitespaceCharArray = new []{' '};
        #endregion
        
        
        #region Constructor
        public ObdiiCustom(byte pid, string formula, string name, string units)
        {
            // NaN marks that there is no value until a response has been interpreted.
            Result                                            = double.NaN;
            _pid                                               = pid;

            // Every variable from a to l is declared with value 1 before compiling, so the formula
            // can refer to any of them.
            for (var varIndex = 0; varIndex < NumOfBytesInFormula; varIndex++)
            {
                var formulaVariableName = ((char)('a' + varIndex)).ToString();
                Context.Variables[formulaVariableName] = 1;
            }

            // Makes the static members of CustomObdiiFunctions callable by name inside formulas.
            Context.Imports.AddType((typeof(CustomObdiiFunctions)));
            
            // Flee throws ExpressionCompileException for a formula it cannot compile;
            // CreateFromXml catches that exception.
            GenericExpression = Context.CompileGeneric<double>(formula);

            _formula              = formula;
            _name                 = name;
            // For example, "((A*256)+B)/4" uses A and B, so a response needs at least four bytes.
            _minimumExpectedBytes = GetMinimumExpectedBytesInResponse(formula);
            Unit                  = new UnitBase(units);
        }

        private ObdiiCustom(byte pid, string formula, string name, string units, bool visibleInTimeDomainGraph) : this(pid, formula, name, units)
        {
            // Runs after the public constructor, so only this overload sets a visibility other
            // than the default of true.
            VisibleInTimeDomainGraph = visibleInTimeDomainGraph;
        }
        #endregion


        public bool VisibleInTimeDomainGraph
        {
            get { return _visibleInTimeDomainGraph; }
            set { _visibleInTimeDomainGraph = value; }
        }

        //
        //  The reason we don't just have a "response received" bool/property
        //  is because we may also determine the PID is invalid/unusable if:
        //
        //      1) we retrieved a value from the vehicle but it is not in the device info allowable range
        //      2) the PID formula throws some kind of error when we apply the response to it
        //
        public ObdiiCustomResultState CustomResultState
        {
            get { return _customResultState; }
            set { _customResultState = value; }
        }


        public Exception CustomResultError
        {
            get { return _customResultError; }
            set { _customResultError = value; }
        }


        #region public override ObdiiMode TestMode
        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.Mode1; }
        }

        #endregion

        #region public override string Formula
        public override string Formula
        {
            get { return _formula; }
        }
        #endregion

        #region public override byte Pid
        public override byte Pid
        {
            get { return _pid; }
        }
        #endregion
        
        #region public override uint TimeoutInMilliseconds
        public override uint TimeoutInMilliseconds
        {
            get { return 150; }
        }
        #endregion

        #region public override string Name
        public override string Name
        {
            get { return _name; }
       }
        #endregion
        
        # region public double MinValue
        //
        // Return the calculated value when the PID response data bytes are all zeros.
        //
        public double MinValue
        {
            get
            {
                // A fresh instance is used so this object's Result and state stay untouched.
                var tempPid = new ObdiiCustom(Pid, Formula, Name, Units.Symbol);

                // OBDII PID 0x32 (Get Evap System Vapor Pressure) is special and needs 4 response bytes. 
                byte[] responseData;

                if (Pid == 0x32)
                {
                    responseData = new byte[] { 0x00, 0x00, 0x80, 0x00 };
                }
                else
                {
                    // Twelve zero bytes; the first two fill the header positions.
                    responseData = ObdiiHelpers.GenerateByteArrayFilledWithValue(NumOfBytesInFormula, 0);
                }

                tempPid.InterpretRawResponseData(responseData);

                // Rounded to two decimals with halves away from zero, so 1.125 becomes 1.13; a
                // failed evaluation gives NaN, which stays NaN.
                return Math.Round(tempPid.Result, 2, MidpointRounding.AwayFromZero);
            }
        }
        #endregion


        #region public double MaxValue
        //
        // Return the calculated value when the PID response data bytes are all FFs.
        //
        public double MaxValue
        {
            get
            {
                // Same approach as MinValue, but with all-0xFF data so that each bound variable
                // takes the value 255.
                var tempPid = new ObdiiCustom(Pid, Formula, Name, Units.Symbol);

                // OBDII PID 0x32 (Get Evap System Vapor Pressure) is special and needs 4 response bytes. 
                byte[] responseData;

                if (Pid == 0x32)
                {
                    responseData = new byte[] { 0x00, 0x00, 0x7F, 0xFF };
                }
                else
                {
                    responseData = ObdiiHelpers.GenerateByteArrayFilledWithValue(NumOfBytesInFormula, 0xFF);
                }


                tempPid.InterpretRawResponseData(responseData);

                return Math.Round(tempPid.Result, 2, MidpointRounding.AwayFromZero);
            }
        }
        #endregion


        /// <summary>
        /// Get the minimum number of bytes that this pid is allowed to have for its response, based on
        /// the single-letter variables (A, B, C, ...) used in the PID's formula. The count includes the
        /// two leading non-data bytes (mode and pid) of the response.
        /// </summary>
        public static int GetMinimumExpectedBytesInResponse(string formula)
        {
            // Letters after L are ignored, and a formula with no single letters still needs the
            // two header bytes.
            var minBytes = 0;
            var varNames = ExtractAllVariableNamesFromFormula(formula, true, true);

            // Only single-character names survive the filters, so multi-letter function names
            // never count, and lowercase and uppercase letters count alike.
            foreach (var name in varNames.Select(varName => char.ToUpperInvariant(varName[0])))
            {
                if (CharTools.IsUppercaseAToZ(name))
                {
                    // A maps to 1 and L to 12.
                    var indexOfVariable = name - 'A' + 1;

                    if (indexOfVariable <= NumOfBytesInFormula)
                    {
                        minBytes = Math.Max(minBytes, indexOfVariable);                        
                    }
                }
            }

            minBytes += NumNonResponseDataBytes;
            
            return minBytes;
        }


        /// <summary>
        /// When excludeFunctions is true, names longer than one character are dropped; when
        /// ignoreDuplicates is true, repeated names appear once.
        /// </summary>
        public static string[] ExtractAllVariableNamesFromFormula(string formula, bool excludeFunctions, bool ignoreDuplicates)
        {
            var varNames = new List<string>();

            // apply some filters
            foreach (var varName in ExtractAllVariableNamesFromFormula(formula))
            {
                if ( 
                     (!excludeFunctions || varName.Length == 1) 
                  )
                {
                    varNames.Add(varName);
                }
            }

            if (ignoreDuplicates)
            {
                return varNames.Distinct().ToArray();
            }

            return varNames.ToArray();
        }


        public static string[] ExtractAllVariableNamesFromFormula(string formula)
        {
            var builder = new StringBuilder(formula.Length);

            // Every non-letter, digits included, becomes a space, so "sqrt(A)*B2" yields the names
            // sqrt, A and B.
            for (var index = 0; index < formula.Length; index++)
            {
                var letter = formula[index];

                if (char.IsLetter(letter))
                {
                    builder.Append(letter);
                }
                else
                {
                    builder.Append(' ');
                }
            }

            return builder.ToString().Split(WhitespaceCharArray, StringSplitOptions.RemoveEmptyEntries);
        }
        

        #region public static ObdiiCustom CreateFromXml(XmlNode node, ObdiiPropertySet propertiesToLoad, out ObdiiPidXmlNodeErrorDetails nodeErrorDetails)
        /// <summary>
        /// Reads one ObdiiPid element and returns null whenever no PID is built, with
        /// nodeErrorDetails.Type giving the reason; an element with a different name returns null
        /// with NoError.
        /// </summary>
        public static ObdiiCustom CreateFromXml(XmlNode node, ObdiiPropertySet propertiesToLoad,  out ObdiiPidXmlNodeErrorDetails nodeErrorDetails)
        {
            ObdiiCustom pid = null;
            nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails { Type =  ObdiiCustomXmlErrorType.NoError};
            if (node.Name == "ObdiiPid")
            {
                var pidNode = node.SelectSingleNode("PidValue");
                var descriptionNode = node.SelectSingleNode("Description");
                var formulaNode = node.SelectSingleNode("Formula");
                var unitsNode = node.SelectSingleNode("Units");
                XmlNode isVisibleNode = null;

                // All four child elements must exist, and IsVisible is also required for the All
                // and PddataFile property sets.
                var hasAllData = Global.Assigned(pidNode, descriptionNode, formulaNode, unitsNode);

                if (propertiesToLoad == ObdiiPropertySet.All ||
                    propertiesToLoad == ObdiiPropertySet.PddataFile)
                {
                    isVisibleNode = node.SelectSingleNode("IsVisible");
                    hasAllData = hasAllData && isVisibleNode != null;
                }

                if (hasAllData)
                {
                    var canReplacePidNode = pidNode.InnerText;

                    // Error details are filled in as each field is read, so a later failure still
                    // reports the text already seen.
                    nodeErrorDetails.Pid = canReplacePidNode;

                    var pidInHexForm = canReplacePidNode.Trim();

                    var description = descriptionNode.InnerText;
                    nodeErrorDetails.Description = description;

                    var formula = formulaNode.InnerText;
                    nodeErrorDetails.Formula = formula;

                    var units = unitsNode.InnerText;
                    nodeErrorDetails.Units = unitsNode.InnerText;

                    var isVisible        = isVisibleNode?.InnerText;
                    nodeErrorDetails.IsVisible = isVisible;

                    bool hexPid;

                    int pidParsed;
                    // Only a lowercase "0x" prefix selects hex parsing, so "0x0C" and "12" both
                    // give 12.
                    if (pidInHexForm.StartsWith("0x"))
                    {
                        hexPid = int.TryParse(pidInHexForm.Substring(2),
                            System.Globalization.NumberStyles.HexNumber,
                            System.Globalization.NumberFormatInfo.InvariantInfo,
                            out pidParsed);
                    }
                    else
                    {
                        hexPid = int.TryParse(pidInHexForm,
                            System.Globalization.NumberStyles.Integer,
                            System.Globalization.NumberFormatInfo.InvariantInfo,
                            out pidParsed);
                    }

                    if (hexPid)
                    {
                        // Text such as 0x1FF or -5 parses successfully, but this range check
                        // rejects it as PidOutOfRange.
                        if (pidParsed >= 0 && pidParsed <= byte.MaxValue)
                        {
                            try
                            {
                                // Keeps the first 100 characters of the description and the first
                                // 9 of the units.
                                var shortDescription = Right(description, 100);
                                var shortUnits = Right(units, 9);

                                // A null value means IsVisible was not read for this property set,
                                // so the public constructor's default of true applies.
                                if (isVisible == null)
                                {
                                    //All propterties not found in XML need default value and for IsVisible a value of null is considered the lowest possible value for a boolean.
                                    pid = new ObdiiCustom((byte)pidParsed, formula, shortDescription, shortUnits);
                                }
                                else
                                {
                                    // Throws FormatException for text other than "True" or
                                    // "False", which is caught below.
                                    var visibleTime = Convert.ToBoolean(isVisible);
                                    pid = new ObdiiCustom((byte)pidParsed, formula, shortDescription, shortUnits, visibleTime);
                                }
                            }
                            catch (ExpressionCompileException)
                            {
                                pid = null;
                                nodeErrorDetails.Type = ObdiiCustomXmlErrorType.InvalidFormula;
                                //there was probably an invalid character in the formula
                            }
                            catch (FormatException)
                            {
                                pid = null;
                                nodeErrorDetails.Type = ObdiiCustomXmlErrorType.MissingData;
                            }
                        }
                        else
                        {
                            nodeErrorDetails.Type = ObdiiCustomXmlErrorType.PidOutOfRange;
                        }
                    }
                    else
                    {
                        nodeErrorDetails.Type = ObdiiCustomXmlErrorType.PidValueInvalid;
                    }
                }
                else
                {
                    // Missing elements report MissingData, along with the PID text when that
                    // element existed.
                    nodeErrorDetails.Type = ObdiiCustomXmlErrorType.MissingData;
                    if (pidNode != null)
                    {
                        var pidString = pidNode.InnerText;
                        nodeErrorDetails.Pid = pidString;
                    }
                }
            }

            return pid;
        }

        static string Right(string source, int count)
        {
            // Strings no longer than count are returned as they are.
            if (count >= (source.Length))
            {
                return source;
            }

            return source.Substring(0, count);
        }
        #endregion
        
        
        #region public override void InterpretRawResponseData(byte[] response)
        /// <summary>
        /// Evaluation problems are caught here, so callers read Result, CustomResultState and
        /// CustomResultError afterwards.
        /// </summary>
        public override void InterpretRawResponseData(byte[] response)
        {
            // Cleared first so that a failed call never leaves the previous value in place.
            Result             = double.NaN;
            CustomResultError  = null;

            // A blank formula stops here with the state EmptyFormula and a Result of NaN.
            if (String.IsNullOrEmpty(Formula) || String.IsNullOrWhiteSpace(Formula))
            {
                CustomResultState = ObdiiCustomResultState.EmptyFormula;
                return;
            }

            // response data is missing or too short
            if (response == null || response.Length < _minimumExpectedBytes)
            {
                CustomResultState = ObdiiCustomResultState.TooFewBytesInResponse;
                return;
            }
            
            try
            {
                // assigns the variable a = response[2] etc.
                if (response.Length >= 2)
                {
                    // Byte 2 binds a, byte 3 binds b and so on, stopping at the end of the
                    // response or once the variable count is reached; a four-byte response sets
                    // only a and b and leaves the other variables at their earlier values.
                    for (var index = 2; index < response.Length && index - NumNonResponseDataBytes < Context.Variables.Count; index++)
                    {
                        var formulaVariableName = ((char)('a' + (index - 2))).ToString();
                        Context.Variables[formulaVariableName] = (int)response[index];
                    }
                }

                var result = GenericExpression.Evaluate();

                // Floating-point division by zero gives infinity rather than throwing, so infinity
                // is turned into an ArithmeticException here and reported as ArithmeticError.
                if (Double.IsPositiveInfinity(result) || Double.IsNegativeInfinity(result))
                {
                    throw new ArithmeticException(Resources.UnableToEvaluateExpressionInCurrentForm);
                }

                Result = result;
            }
            catch (Exception ex)
            {
                if (ex is ArithmeticException)
                {
                    CustomResultState = ObdiiCustomResultState.ArithmeticError;
                }
                else
                {
                    CustomResultState = ObdiiCustomResultState.Error;
                    // Only the first 30 non-arithmetic failures across all instances are traced;
                    // arithmetic errors are never traced.
                    if (ErrorCount < 30)
                    {
                        string errorDetails = "Expression evaluation for PID " + Pid.ToString("X2") + " failed" +
                                            Environment.NewLine + "  Error: " + ex.Message +
                                            Environment.NewLine + "  Expression: " + Formula +
                                            Environment.NewLine + "  Bytes in response: " + response.Length;

                        Tracer.WriteLine(TraceLevel.Error, errorDetails, true);
                        Interlocked.Increment(ref ErrorCount);
                    }
                }

                Result = double.NaN;

                // The caught exception is kept for callers that want the reason.
                CustomResultError = ex;

                return;
            }

            // Reached only when evaluation finished without an exception.
            CustomResultState = ObdiiCustomResultState.ValueRetrievedSuccessfully;
        }
        #endregion


        #region public override bool Equals(object obj)
        /// <summary>
        /// Units are compared field by field rather than by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ObdiiCustom pid)
            {
                if (pid.Formula == Formula &&
                    pid.Name    == Name    &&
                    pid.Pid     == Pid     &&
                    pid.Unit.Name == Unit.Name &&
                    pid.Unit.NameSingular == Unit.NameSingular &&
                    pid.Unit.Quantity == Unit.Quantity &&
                    pid.Unit.SaveID == Unit.SaveID &&
                    pid.Unit.Symbol == Unit.Symbol)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion


        #region public override int GetHashCode()
        /// <summary>
        /// Hashes the same fields that Equals compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 859321090;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Formula);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + Pid.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Unit.Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Unit.NameSingular);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Unit.Quantity);
            hashCode = hashCode * -1521134295 + EqualityComparer<char>.Default.GetHashCode(Unit.SaveID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Unit.Symbol);
            return hashCode;
        }
        #endregion



        #region public void SetPidNotSupportedByDeviceState() 
        /// <summary>
        /// Marks the PID as unsupported and clears any earlier value and error.
        /// </summary>
        public void SetPidNotSupportedByDeviceState()
        {
            CustomResultState = ObdiiCustomResultState.PidNotSupportedByDevice;
            CustomResultError = null;
            Result            = Double.NaN;
        }
        #endregion
        
        
        public void SaveAsXml(XmlWriter writer, ObdiiPropertySet propertiesToSave)
        {
            // Writes the layout that CreateFromXml reads; the PID is written as "0x" plus two hex
            // digits, such as 0x0C, which CreateFromXml parses on its hex path.
            writer.WriteStartElement("ObdiiPid");

            WriteElements(writer,
                          "PidValue"     , "0x" + Pid.ToString("X2"),
                          "Description"  , Name,
                          "Formula"      , Formula,
                          "Units"        , Unit.Symbol);
            
            // These are the same property sets for which CreateFromXml requires IsVisible.
            if (propertiesToSave == ObdiiPropertySet.All ||
                propertiesToSave == ObdiiPropertySet.PddataFile)
            {
                // ToString writes the bool as "True" or "False", which Convert.ToBoolean reads
                // back.
                WriteElements(writer,
                              "IsVisible" , VisibleInTimeDomainGraph);
            }
            
            writer.WriteEndElement();
        }

        
        #region private void WriteElements(XmlWriter writer, params object[] values)
        private void WriteElements(XmlWriter writer, params object[] values)
        {
            // Arguments come as name and value pairs, and an odd count throws before anything is
            // written.
            _isMissingValue  = (values.Length & 1) != 0;
            
            if (_isMissingValue) throw new ArgumentException(null,nameof(values));

            int i = 0;
            while (i + 1 < values.Length)
            {
                var name = values[i] as string;

                // A name that is not a string throws after any earlier pairs have already been
                // written.
                if (name == null) throw new ArgumentException(null, nameof(values));

                var value = values[i + 1].ToString();

                writer.WriteElementString(name, value);

                i += 2;
            }
        }
        #endregion
    }
}
