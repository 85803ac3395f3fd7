using System;
using System.Collections.Generic;
using BatteryTest.Batteries;

/// <summary>
/// These are the built-in battery types and rating units. Each entry is a single shared instance.
/// </summary>
internal static class BatteryPresets
{
    /// <summary>
    /// Table of known battery, with their start voltages and state of charge.
    /// Remember to also change StartVoltage and StateOfCharge table if batteries are changed
    /// </summary>
    public static readonly Battery LeadAcid = new Battery("Lead Acid"){BadCell = 1.775,
                StateOfChargeTable = new[]
                   {
                        new VoltageStateOfCharge(1.9817, 0),
                        new VoltageStateOfCharge(2.01, 0.25),
                        new VoltageStateOfCharge(2.04, 0.5),
                        new VoltageStateOfCharge(2.075, 0.75),
                        new VoltageStateOfCharge(2.1083, 1),
                    }
    };

    /// <summary>
    /// Voltages are per cell. For a six-cell 12 V battery, the full point 2.1333 is about 12.8 V
    /// and BadCell 1.775 is about 10.65 V.
    /// </summary>
    public static readonly Battery EfbAgmCa = new Battery("EFB/AGM/Ca") { BadCell = 1.775,
        StateOfChargeTable = new[]
            {
                new VoltageStateOfCharge(1.9666, 0),
                new VoltageStateOfCharge(2.0, 0.25),
                new VoltageStateOfCharge(2.0666, 0.5),
                new VoltageStateOfCharge(2.1, 0.75),
                new VoltageStateOfCharge(2.1333, 1),
				}
	                                             };


    /// <summary>
    /// The getters hand out these same list instances, so any change made through them is seen by
    /// every caller.
    /// </summary>
    private static readonly List<Battery> _batteries = new List<Battery>() { LeadAcid, EfbAgmCa };

    /// <summary>
    /// LegacyNumber does not follow list order (EN is 2, DIN is 1). Saved settings use these
    /// numbers, so keep them as they are. MinimumVoltage is per cell.
    /// </summary>
    private static readonly List<BatteryRatingUnits> _ratingUnits = new List<BatteryRatingUnits>()
    {
        new BatteryRatingUnits(){Name = "SAE", LegacyNumber = 0, MinimumVoltage=1.2},
        new BatteryRatingUnits(){Name = "EN", LegacyNumber = 2, MinimumVoltage=1.25},
        new BatteryRatingUnits(){Name = "DIN", LegacyNumber = 1, MinimumVoltage=1.5}
    };

    /// <summary>
    /// Array of possible battery types
    /// </summary>
    public static List<Battery> Batteries
    {
        get { return _batteries; }
    }

    /// <summary>
    /// Array of possible battery rating types
    /// </summary>
    public static List<BatteryRatingUnits> RatingUnits
    {
        get { return _ratingUnits; }
    }

}
