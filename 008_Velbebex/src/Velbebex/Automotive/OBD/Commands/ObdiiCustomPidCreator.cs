/*
 * Helper routines for building an ObdiiCustom from user-entered text. PID strings are parsed as
 * bare hex with no "0x" prefix, and formulas have their whitespace removed and single-letter
 * variables uppercased. Small size checks validate the fields before CreateCustomPid compiles the
 * formula through the ObdiiCustom constructor.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using QuavoRix;

namespace Velbebex.Automotive.OBD.Commands
{
    public static class ObdiiCustomPidCreator
    {
        #region public static bool ValidateHexPidString(string pidInHexForm, IPidRange pidRange)
        public static bool ValidateHexPidString(string pidInHexForm, IPidRange pidRange)
        {
            int test;

            // HexNumber parsing accepts bare digits such as "0C" (12); a "0x" prefix or non-hex
            // text makes TryParse fail, and the method returns false without consulting the range.
            bool validNumber = int.TryParse(pidInHexForm, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out test);
            return validNumber && pidRange.Contains(test);
        }
        #endregion


        public static ObdiiCustom CreateCustomPid(
                                               string pid ,
                                               string description,
                                               string formula,
                                               string units)
        {
            // Invalid hex or a value above 0xFF makes byte.Parse throw, and the constructor can
            // throw if the formula does not compile.
            return new ObdiiCustom(PidFromHex(pid),
                               ParseFormula(formula),
                               description,
                               units);            
        }

        
        #region public static string ParseFormula(string formula)
        public static string ParseFormula(string formula)
        {
            var formulaShorter = StringTools.RemoveWhitespace(formula);                  
            var formulaWithUppercaseVariables = new StringBuilder(formulaShorter);

            // \w+ matches runs of letters, digits and underscores, so only tokens exactly one
            // character long change; "a*256+abs(b)" becomes "A*256+abs(B)", and the indices line
            // up because the builder was made from the same string.
            var expressionForFindingVariablesInFormula = new Regex(@"\w+");

            var matches = expressionForFindingVariablesInFormula.Matches(formulaShorter);

            foreach (Match match in matches)
            {
                var matchText = match.Value;

                if (matchText.Length == 1) //it's a variable!!
                {                    
                    var theLetter = matchText.ToUpper()[0];
                    formulaWithUppercaseVariables[match.Index] = theLetter;
                }
            }

            return formulaWithUppercaseVariables.ToString();
        }
        #endregion


        #region public static void TestReceive(ObdiiCustom obdiiCustom)
        public static void TestReceive(ObdiiCustom obdiiCustom)
        {
            // Fourteen random bytes give the two header positions plus twelve data bytes; the
            // outcome is left in the object's Result and CustomResultState.
            byte[] responseBytes = ObdiiHelpers.GenerateRandomlyFilledByteArray(14); 

            obdiiCustom.InterpretRawResponseData(responseBytes);
        }
        #endregion


        #region public static bool ValidatePidSize(string pid)
        public static bool ValidatePidSize(string pid)
        {
            // Checks the length only, so "0C" passes and "C" fails; ValidateHexPidString checks
            // the digits.
            return pid.Length == 2;
        }
        #endregion


        public static bool ValidateDescriptionSize(string description)
        {
            return description.Length > 0;
        }

        public static bool ValidateFormulaSize(string formula)
        {
            return formula.Length > 0;
        }


        #region public static bool PidExistsInIgnoreList(string text, SaeStandardPidRange saeStandardPidRange)
        public static bool PidExistsInIgnoreList(string text, SaeStandardPidRange saeStandardPidRange)
        {
            // Throws FormatException for text that is not bare hex; the parsed value is then
            // looked up in BasePidRange.IgnoreList.
            int result = int.Parse(text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);

            return BasePidRange.IgnoreList.Contains(result);
        }
        #endregion

        private static byte PidFromHex(string hexPid)
        {
            return byte.Parse(hexPid, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
