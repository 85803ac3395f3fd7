using System;
using System.Collections.Generic;

namespace RP1210.DriverLocation
{
	/// <summary>
	/// A simple comparison class to check for matching vendor files
	/// </summary>
	public class VendorFilesEqualityComparer : IEqualityComparer<VendorFiles>
	{
		/// <summary>
		/// Returns true if x.VendorIniFilename == y.VendorIniFilename && x.DriverDllFilename == y.DriverDllFilename
		/// </summary>
		public bool Equals(VendorFiles x, VendorFiles y)
		{
			// Also returns true when both arguments are null.
			if (ReferenceEquals(x, y))
			{
				return true;
			}

			if (x == null || y == null)
			{
				return false;
			}

			// Subclasses never compare equal to base instances, even when their paths match.
			if (x.GetType() != y.GetType())
			{
				return false;
			}

			// File names are case insensitive according to vendor docs
			return string.Equals(x.VendorIniFilename.ToUpperInvariant(), y.VendorIniFilename.ToUpperInvariant()) 
			       && string.Equals(x.DriverDllFilename.ToUpperInvariant(), y.DriverDllFilename.ToUpperInvariant());
		}

		public int GetHashCode(VendorFiles obj)
		{
			unchecked
			{
				// Hashes the upper-cased text, so it stays consistent with the case-insensitive
				// Equals.
				var vendorIniFileNameHashCode = obj.VendorIniFilename != null ? obj.VendorIniFilename.ToUpperInvariant().GetHashCode() : 0;
				var vendorDllHashCode = obj.DriverDllFilename != null ? obj.DriverDllFilename.ToUpperInvariant().GetHashCode() : 0;
				// Multiplying by 397 mixes the two hashes, so swapping the ini and dll paths gives
				// a different result.
				return (vendorIniFileNameHashCode * 397) ^ vendorDllHashCode;
			}
		}
	}
}
