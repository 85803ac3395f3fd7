using System;
using System.Collections.Generic;
using System.Diagnostics;

using Velbebex.Common;

/// <summary>
/// Applying fixes follows the scheme below
/// Applying fix:393216,5
/// means use memory location 393216 and write value 5 into it.
/// Multiple fixes are separated by colons e.g.
/// Applying fix:<A>:<B>
/// Where <A> and <B> are fixes as above.
/// </summary>
internal class ApplyFix
{
    /// <summary>
    /// The location in memory to apply the fix
    /// </summary>
    private uint location;

    /// <summary>
    /// The value to apply to the location
    /// </summary>
    private ushort value;

    /// <summary>
    /// Create a specific fix to the device.
    /// </summary>
    /// <param name="AdvisoryFix">Text form of the fix, e.g. 393216,5 </param>
    /// <exception cref="System.FormatException">Thrown if the applying fix is not in the corrected format</exception>
    internal ApplyFix(string AdvisoryFix)
    {
        // The text must hold exactly one comma, so "393216,5" is accepted, while "393216" or
        // "393216,5,1" throws before anything is parsed.
        string[] fix = AdvisoryFix.Split(new[] { ',' });
        if (fix.Length != 2)
            throw new FormatException("Apply fix not in the right format.");
        uint loc;
        // Parsing uses the current culture's integer rules, and it fails on a negative location or
        // one above uint.MaxValue.
        if(!uint.TryParse(fix[0], out loc))
            throw new FormatException("Location in apply fix not in right format.");
        Location = loc;

        ushort val;
        // The value must fit in 0..65535, so "393216,70000" throws here after the location has
        // already been parsed.
        if (!ushort.TryParse(fix[1], out val))
            throw new FormatException("Value in apply fix not in the right format.");
        Value = val;

    }


    /// <summary>
    /// Gets or sets the location.
    /// </summary>
    /// <value>The location in memory where we want to write the data.</value>
    public uint Location
    {
        get { return location; }
        private set { location = value; }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value we want to apply to the device.</value>
    public ushort Value
    {
        get { return value; }
        private set { this.value = value; }
    }
}


/// <summary>
/// A class used to hold data on the registers to fix
/// </summary>
/// <example>Applying fix:393216,5:393217,187:393218,1:393219,1:393220,2:393221,1:393222,3:393223,0</example>
internal class ApplyFixCollection
{
    /// <summary>
    /// The storage for the registers to modify
    /// </summary>
    private List<ApplyFix> registers;

    /// <summary>
    /// Initialises a new instance of the <see cref="ApplyFixCollection"/> class.
    /// </summary>
    /// <param name="advisoryDescription">The on-screen text.</param>
    public ApplyFixCollection(string advisoryDescription)
    {
        registers = new List<ApplyFix>();

        // For example, "Applying fix:393216,5:393217,187" splits into "Applying fix", "393216,5"
        // and "393217,187".
        string[] fixes = advisoryDescription.Split(new[] { ':' });
        foreach (string fix in fixes)
        {
            // Any text that does not parse, including the leading caption and empty pieces from
            // doubled colons, is traced and skipped. One bad fix never stops the rest from
            // loading, so the list can end up empty.
            try
            {
                registers.Add(new ApplyFix(fix));
            }
            catch(Exception exp)
            {
                Tracer.WriteLine(TraceLevel.Error, exp.Message, true);
            }
        }

    }

    /// <summary>
    /// Gets or sets the register fixes to  make
    /// </summary>
    /// <value>The registers to fix.</value>
    public List<ApplyFix> Fixes
    {
        get { return registers; }
        private set { registers = value; }
    }
}
