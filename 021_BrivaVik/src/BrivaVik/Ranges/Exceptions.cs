/*
 * Defines the exceptions of the range code: RangeException is the base, and
 * NoIntersectionException, with the default message "No Intersection", is thrown when an
 * intersection or a strict union meets two disjoint ranges.
 */
using System;

namespace BrivaVik.Ranges
{
	public class RangeException: Exception
	{
		public RangeException()
		{
		}

		public RangeException(string message): base(message)
		{
		}

		public RangeException(string message, Exception innerException): base(message, innerException)
		{
		}
	}
	public class NoIntersectionException: RangeException
	{
		public NoIntersectionException(): base("No Intersection")
		{
		}

		public NoIntersectionException(string message): base(message)
		{
		}

		public NoIntersectionException(string message, Exception innerException): base(message, innerException)
		{
		}
	}
}
