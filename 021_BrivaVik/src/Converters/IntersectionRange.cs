/*
 * Presents the overlap of two IRange values as a read-only Range whose bounds are recomputed from
 * both ranges on every read rather than stored. Each read checks that the two still intersect and
 * throws NoIntersectionException otherwise, so any inherited member that reads a bound, ToString
 * and GetHashCode included, can throw. The setters throw NotSupportedException.
 */
using System;
using BrivaVik.Ranges;

namespace Converters
{
	internal class IntersectionRange: Range
	{
		private IRange first;

		private IRange second;

		public double LowBound
		{
			get
			{
				return getLow();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public double HighBound
		{
			get
			{
				return getHigh();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public double Width => HighBound - LowBound;

		/// <summary>
		/// The copy shares the same two range references; neither range is duplicated.
		/// </summary>
		public IntersectionRange(IntersectionRange a)
		{
			first = a.first;
			second = a.second;
		}

		public IntersectionRange(IRange first, IRange second)
		{
			this.first = first;
			this.second = second;
		}

		public IntersectionRange Duplicate()
		{
			return (IntersectionRange)clone();
		}

		protected override object clone()
		{
			return new IntersectionRange(this);
		}

		/// <summary>
		/// e.g. first [0,5] and second [3,8] give a low of 3, getHigh gives 5, and Width is 2.
		/// </summary>
		protected override double getLow()
		{
			if (first.Intersects(second))
			{
				return Math.Max(first.Low, second.Low);
			}
			throw new NoIntersectionException("Cannot be low of ranges as they do not intersect.");
		}

		protected override void setLow(double v)
		{
			throw new NotSupportedException();
		}

		protected override double getHigh()
		{
			if (first.Intersects(second))
			{
				return Math.Min(first.High, second.High);
			}
			throw new NoIntersectionException("Cannot be low of ranges as they do not intersect.");
		}

		protected override void setHigh(double v)
		{
			throw new NotSupportedException();
		}
	}
}
