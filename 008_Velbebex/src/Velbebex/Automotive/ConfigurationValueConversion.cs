/*
 * Converts configuration text to and from typed values: integers in hex or decimal, CAN identifier
 * sizes and J2534 protocol ids. The throwing parsers wrap a Try form or helper and raise
 * InvalidConfigurationException quoting the offending text. The Try forms return false instead of
 * throwing.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using System;
using System.Collections.Generic;




namespace Velbebex.Automotive
{
  public static class ConfigurationValueConversion
  {
    internal static string FormatHex(this int value)
    {
      // Writes lower-case hex with a 0x prefix, so 255 becomes "0xff".
      return "0x" + value.ToString("x");
    }

    internal static int ParseIntValue(this string value)
    {
      if (!QuavoRix.StringTools.TryParseHexOrDecimal(value, out int result))
      {
        throw new InvalidConfigurationException("Value not understood: " + value);
      }
      return result;
    }

    internal static CanIdSize ParseCanIdSize(this string value)
    {
      if (!TryParseCanIdSize(value, out CanIdSize result))
      {
        throw new InvalidConfigurationException("CAN identifier size \"" + value + "\" not understood.");
      }
      return result;
    }

    internal static bool TryParseCanIdSize(this string value, out CanIdSize size)
    {
      // Null is treated as empty text so that Trim does not fail.
      if (value == null)
      {
        value = string.Empty;
      }
      value = value.Trim();
      // The trimmed input is compared ordinally and case-insensitively against each label in turn,
      // and the first match wins.
      if (string.Compare(value, CanIdSizeExtensions.ElevenBitLabel, StringComparison.OrdinalIgnoreCase) == 0)
      {
        size = CanIdSize.ElevenBit;
        return true;
      }
      if (string.Compare(value, CanIdSizeExtensions.TwentyNineBitLabel, StringComparison.OrdinalIgnoreCase) == 0)
      {
        size = CanIdSize.TwentyNineBit;
        return true;
      }
      if (string.Compare(value, CanIdSizeExtensions.BothLabel, StringComparison.OrdinalIgnoreCase) == 0)
      {
        size = CanIdSize.Both;
        return true;
      }
      if (string.Compare(value, CanIdSizeExtensions.BothTwentyNineBitPriorityLabel, StringComparison.OrdinalIgnoreCase) == 0)
      {
        size = CanIdSize.BothTwentyNineBitHasPriority;
        return true;
      }
      // On failure the out value is still set to ElevenBit, so callers must check the return value
      // rather than the size.
      size = CanIdSize.ElevenBit;
      return false;
    }

    /// <summary>
    /// Keys are upper-case with no whitespace, to match the normalisation in TryParseProtocolId,
    /// and a duplicate key would be ignored rather than throw.
    /// </summary>
    static readonly Dictionary<string, J2534ProtocolId> dictionary = DictionaryTools.Add(new Dictionary<string, J2534ProtocolId>(), DictionaryTools.KeyAlreadyExistsAction.Ignore,
       new KeyValuePair<string, J2534ProtocolId>("J1850VPW", J2534ProtocolId.J1850Vpw),
       new KeyValuePair<string, J2534ProtocolId>("J1850PWM", J2534ProtocolId.J1850Pwm),
       new KeyValuePair<string, J2534ProtocolId>("ISO9141", J2534ProtocolId.Iso9141),
       new KeyValuePair<string, J2534ProtocolId>("ISO14230", J2534ProtocolId.Iso14230),
       new KeyValuePair<string, J2534ProtocolId>("CAN", J2534ProtocolId.Can),
       new KeyValuePair<string, J2534ProtocolId>("ISO15765", J2534ProtocolId.Iso15765),
       new KeyValuePair<string, J2534ProtocolId>("SCIAENGINE", J2534ProtocolId.SciAEngine),
       new KeyValuePair<string, J2534ProtocolId>("SCIATRANS", J2534ProtocolId.SciATrans),
       new KeyValuePair<string, J2534ProtocolId>("SCIBENGINE", J2534ProtocolId.SciBEngine),
       new KeyValuePair<string, J2534ProtocolId>("SCIBTRANS", J2534ProtocolId.SciBTrans)
      );
    internal static bool TryParseProtocolId(string value, out J2534ProtocolId protocolId)
    {
      // Upper-casing before the lookup makes matching case-insensitive, so "iso15765" finds
      // ISO15765.
      value = StringTools.RemoveWhitespace(value).ToUpper();
      return dictionary.TryGetValue(value, out protocolId);
    }
  }
}
