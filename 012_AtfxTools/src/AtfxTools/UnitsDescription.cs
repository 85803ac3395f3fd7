/*
 * Value object for a unit type, a unit symbol and an OBD-II PID. Its equality depends on the unit
 * type and PID only; the symbol is carried but ignored by Equals and GetHashCode. That equality is
 * what Distinct uses when a data set gathers its units.
 */
using AtfxTools.AtfxEnums;
using System;

namespace AtfxTools
{
    public class UnitsDescription : IEquatable<UnitsDescription>
    {
        private readonly UnitType _type;
        private readonly int _obdiiPid;
        private readonly string _unitsSymbol;

        /// <summary>
        /// The PID is forced to 0 for every unit type other than ObdiiPid. So a non-ObdiiPid
        /// description built with PID 12 stores 0 and equals one built with PID 0.
        /// </summary>
        public UnitsDescription(UnitType unitType, string unitsSymbol, int obdiiPid = 0)
        {
            if (unitType != UnitType.ObdiiPid)
                obdiiPid = 0;
            
            _type = unitType;
            _unitsSymbol = unitsSymbol;
            _obdiiPid = obdiiPid;
        }

        public UnitType UnitType => _type;

        public int ObdiiPid => _obdiiPid;

        public string UnitsSymbol => _unitsSymbol;

        public static bool operator ==(UnitsDescription left, UnitsDescription right) => object.Equals(left, right);
        public static bool operator !=(UnitsDescription left, UnitsDescription right) => !object.Equals(left, right);
        public bool Equals(UnitsDescription other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // UnitsSymbol is not compared, so (ObdiiPid, "rpm", 12) equals (ObdiiPid, "km/h", 12).
            return
                UnitType == other.UnitType &&
                ObdiiPid == other.ObdiiPid;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance through this overload.
            if (obj.GetType() != GetType())
                return false;

            return Equals((UnitsDescription)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal descriptions always
            // produce equal hashes.
            return ((int)UnitType * 397) ^ ObdiiPid;
        }
    }
}
