using System;

namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// Enum for types of units in the specifications below  
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// No explicit values are set, so the numbers follow declaration order from 0, and
        /// inserting a member shifts every later value.
        /// </summary>
        Speed,
        SoundPressure,
        Acceleration,
        Time,
        Rpm,
        Gear,
        ObdiiPid
    }
}
