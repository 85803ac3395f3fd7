using System;

namespace MelnoZa.Common
{
    /// <summary>
    /// Denotes a general location within the vehicle within which an acquisition took place.
    /// </summary>
    public enum LocationWithinVehicle : Int32
    {
        // The first few values (which cannot be used any differently at the moment) have always 
        // been `named literally, and are pinned thus, to ensure backwards compatibility.
        EngineCompartment = 0,
        /// <summary>
        /// Values 0 and 1 are pinned for backwards compatibility and must never be renumbered.
        /// </summary>
        PassengerCompartment = 1,

        // We now have some additional named locations that indicate the underlying OEM variant.  
        // The values here should _not_ be used in groups by function, but for the use they  
        // had originally for the simple cases; the other categories below are intended for use
        // to group variants.
        AdvancedLocationsStart = 2,

        /// <summary>
        /// Grouping categories start at 1000, which leaves 2 to 999 free for variant locations
        /// after AdvancedLocationsStart.
        /// </summary>
        Drivetrain = 1000,
        Body = 1001,
        Chassis = 1002,
        Suspension = 1003,

        // The names the NVH plugin uses for the same locations.
        Engine = EngineCompartment,
        Cabin = PassengerCompartment,
        HiddenFromSpirit = AdvancedLocationsStart,
        RearPassengerSideAxle = Drivetrain,
        RearDriverSideAxle = Body,
        RearPassengerSideWheel = Chassis,
        RearDriverSideWheel = Suspension,
    }
}
