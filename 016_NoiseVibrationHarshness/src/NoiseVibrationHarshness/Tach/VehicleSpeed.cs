/*
 * Holds a road speed value tagged with its unit and converts it between kilometres per hour and
 * miles per hour. A conversion returns the same value when the unit already matches, and throws
 * VehicleSpeedConversionException for any other unit. Equality compares the stored number and the
 * unit's runtime type without converting, so 100 km/h and 62.14 mph are unequal.
 */
using TorleLia;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;
using System;
using System.Windows.Forms.Design;

namespace NoiseVibrationHarshness.Tach
{
	/// <summary>
	/// Represents the decoded vehicle speed (typically [km/h] or [mph] units).
	/// </summary>
	public readonly struct VehicleSpeed
	{
		private readonly double _value;
		private readonly UnitBase _units;

		public VehicleSpeed(double value, UnitBase units)
		{
			_value = value;
			_units = units;
		}

		public double Value { get { return _value; } }
		public UnitBase Units { get { return _units; } }

		public bool UnitsAreKilometersPerHour { get { return _units.AreKilometersPerHour(); } }
		public bool UnitsAreMilesPerHour { get { return _units.AreMilesPerHour(); } }

		public VehicleSpeed AsKilometersPerHour
		{
			get {
				if( UnitsAreKilometersPerHour ) return this;
				if( UnitsAreMilesPerHour ) {
					return new VehicleSpeed( UnitConversion.ConvertMilesPerHourToKilometersPerHour( Value ), TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph );
				}
				throw new VehicleSpeedConversionException( "Unexpected units in vehicle speed." );
			}
		}
		
		public VehicleSpeed AsMilesPerHour
		{
			get
			{
				if( UnitsAreMilesPerHour ) return this;
				if( UnitsAreKilometersPerHour ) {
					return new VehicleSpeed( UnitConversion.ConvertKilometersPerHourToMilesPerHour( Value ), TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Mph );
				}
				throw new VehicleSpeedConversionException( "Unexpected units in vehicle speed." );
			}
		}

		public static bool operator ==(VehicleSpeed left, VehicleSpeed right)
		{
			// This is an exact double comparison: a NaN value is never equal, even to itself, and
			// values that differ only by rounding after a conversion are unequal.
			if( left.Value != right.Value ) return false;
			if( left.Units.GetType() != right.Units.GetType() ) return false;
			return true;
		}

		public static bool operator !=( VehicleSpeed left, VehicleSpeed right )
		{
			return !(left == right);
		}
		public bool Equals( VehicleSpeed other )
		{
			return this == other;
		}
		public override bool Equals( object obj )
		{
			if( obj is null ) return false;
			if( obj is VehicleSpeed ) {
				var vs = (VehicleSpeed)obj;
				return Equals( vs );
			}
			return false;
		}
		public override int GetHashCode()
		{
			return (this.Value.GetHashCode() * 397) ^ (this.Units != null ? this.Units.GetHashCode() : 0);
		}
		public override string ToString()
		{
			// The 0 format rounds to a whole number, so 88.6 prints as 89 followed by the unit
			// name.
			return String.Format( "{0:0} {1}", this.Value, this.Units.Name );
		}

	}

	/// <summary>
	/// It is marked serializable and has the protected constructor below, which restores it from
	/// SerializationInfo, so it can be carried through runtime serialization.
	/// </summary>
	[Serializable]
	public class VehicleSpeedConversionException : Exception
	{
		public VehicleSpeedConversionException()
		{
		}

		public VehicleSpeedConversionException( string message ) : base( message )
		{
		}

		public VehicleSpeedConversionException( string message, Exception inner ) : base( message, inner )
		{
		}

		protected VehicleSpeedConversionException( System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context ) : base( info, context )
		{
		}
	}

}
