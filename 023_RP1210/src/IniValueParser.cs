/*
 * Converts raw INI value strings into typed results: nullable booleans, integers, enum values
 * within fixed ranges, and integer arrays built from comma-separated lists. The extensions return
 * null or drop the offending entry when text does not parse, instead of throwing. Callers can then
 * apply their own defaults with "??".
 */
using System;
using RP1210;

// ReSharper disable CheckNamespace

internal static class IniValueParser
{
    internal static bool? ParseYesNo(this string input)
    {
        bool? returnValue = null;
        // Only the exact empty string yields null. Whitespace-only text trims to "" and yields
        // false, as does any text other than "yes" in any letter case.
        if (input != string.Empty)
        {
            returnValue = input.Trim().Equals("yes", StringComparison.OrdinalIgnoreCase);
        }

        return returnValue;
    }

    internal static bool? ParseTrueFalse(this string input)
    {
        bool? returnValue = null;
        if (input != string.Empty)
        {
            returnValue = input.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        return returnValue;
    }

    internal static int? ParseInt(this string input)
    {
        // Trimming first lets padded values such as " 3 " parse to 3. Text that cannot be parsed
        // yields null.
        if (!int.TryParse(input.Trim(), out var value))
        {
            return null;
        }

        return value;
    }

    internal static Rp1210DebugLevel? ParseDebugLevel(this string input)
    {
        var findResult = input.ParseInt();
        if (findResult.HasValue)
        {
            var value = findResult.Value;
            // The accepted range is -1 through 4 inclusive, so "5" returns null instead of an
            // out-of-range enum value.
            if (value >= -1 && value <= 4)
            {
                return (Rp1210DebugLevel)value;
            }
        }

        return null;
    }

    internal static Rp1210DebugMode? ParseDebugMode(this string input)
    {
        var findResult = input.ParseInt();
        if (findResult.HasValue)
        {
            var value = findResult.Value;
            if (value >= 0 && value <= 1)
            {
                return (Rp1210DebugMode)value;
            }
        }

        return null;
    }

    internal static string[] SplitList(this string input)
    {
        return input.Split(InfoDelimiters, StringSplitOptions.RemoveEmptyEntries);
    }

    internal static int[] ParseIntList(this string input)
    {
        var stringValues = input.SplitList();

        var returnValue = new System.Collections.Generic.List<int>(stringValues.Length);
        // Unparsable entries are skipped silently, so "1, x,3" gives [1,3]. ",," splits to nothing
        // and gives an empty array.
        foreach (var tempValue in stringValues)
        {
            var tempInt = tempValue.ParseInt();
            if (tempInt != null)
                returnValue.Add(tempInt.Value);
        }

        return returnValue.ToArray();
    }

    private static readonly char[] InfoDelimiters = { ',' };
}
