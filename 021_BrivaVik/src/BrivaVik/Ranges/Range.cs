/*
 * Gives IRange behaviour to any subclass that supplies getLow, getHigh, their setters and clone.
 * Every member reads the bounds through those getters at call time, so bounds that a subclass
 * computes are always current. Intersection and Union return new RangeD values, and Union's
 * strictness defaults to the static UseStrictUnion flag, which the interval structs read as well.
 * Range<T> holds two IComparable values and tests membership inclusively at both ends.
 */
using System;

namespace BrivaVik.Ranges
{
	public abstract class Range: IRange
	{
		/// <summary>
		/// One static value for the whole process: setting it changes Union for Range, IntervalD
		/// and IntervalF at once.
		/// </summary>
		public static bool UseStrictUnion = false;

		double IRange.Low => this.getLow();

		double IRange.High => this.getHigh();

		double IRange.Length => this.getHigh() - this.getLow();

		public Range Clone()
		{
			return (Range)this.clone();
		}

		protected abstract object clone();

		protected abstract double getLow();

		protected abstract void setLow(double v);

		protected abstract double getHigh();

		protected abstract void setHigh(double v);

		IRange IRange.Clone()
		{
			return (IRange)this.clone();
		}

		/// <summary>
		/// NaN fails every comparison, so it is rejected here explicitly; without this check it
		/// would pass both tests and count as included.
		/// </summary>
		public virtual bool Includes(double d)
		{
			if (double.IsNaN(d))
			{
				return false;
			}
			if (d > getHigh())
			{
				return false;
			}
			if (d < getLow())
			{
				return false;
			}
			return true;
		}

		public virtual bool Excludes(double d)
		{
			return !this.Includes(d);
		}

		/// <summary>
		/// Both ends of r must lie within this range, ends inclusive; e.g. [0,10] includes [2,3].
		/// </summary>
		public virtual bool Includes(IRange r)
		{
			if (r.High > getHigh())
			{
				return false;
			}
			if (r.Low < getLow())
			{
				return false;
			}
			return true;
		}

		public virtual bool Excludes(IRange r)
		{
			return !this.Includes(r);
		}

		public virtual double Limit(double d)
		{
			if (d > getHigh())
			{
				return getHigh();
			}
			if (d < getLow())
			{
				return getLow();
			}
			return d;
		}

		/// <summary>
		/// First asks whether either end of r falls inside this range. If neither does, r may still
		/// enclose this range, which r.Includes(this) covers, e.g. this [2,3] against r [0,10].
		/// </summary>
		public virtual bool Intersects(IRange r)
		{
			if (this.Includes(r.Low) || this.Includes(r.High))
			{
				return true;
			}
			return r.Includes(this);
		}

		/// <summary>
		/// The overlap of the two ranges, e.g. [0,5] and [3,8] give [3,5].
		/// </summary>
		public RangeD Intersection(IRange r)
		{
			if (this.Intersects(r))
			{
				return new RangeD(Math.Max(getLow(), r.Low), Math.Min(getHigh(), r.High));
			}
			throw new NoIntersectionException();
		}

		public RangeD Union(IRange r)
		{
			return this.Union(r, UseStrictUnion);
		}

		/// <summary>
		/// With strict false the result spans any gap, e.g. [0,1] and [4,5] give [0,5]; with strict
		/// true, disjoint ranges throw NoIntersectionException.
		/// </summary>
		public RangeD Union(IRange r, bool strict)
		{
			if (!strict || this.Intersects(r))
			{
				return new RangeD(Math.Min(getLow(), r.Low), Math.Max(getHigh(), r.High));
			}
			throw new NoIntersectionException();
		}

		/// <summary>
		/// Matches any IRange with equal Low and High, so an IntervalD with the same bounds
		/// compares equal from this side whatever its end types.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is IRange)
			{
				IRange range = (IRange)obj;
				if (range.Low == getLow())
				{
					return range.High == getHigh();
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// The truncated product of the bounds, e.g. [2,3.5] gives 7, so ranges that are equal by
		/// their bounds share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(getLow() * getHigh());
		}

		/// <summary>
		/// Formats with the current culture, unlike the interval structs, so the decimal separator
		/// depends on the machine.
		/// </summary>
		public override string ToString()
		{
			return '[' + getLow().ToString() + ',' + getHigh().ToString() + ']';
		}

		public virtual string ToString(string format)
		{
			return '[' + getLow().ToString(format) + ',' + getHigh().ToString(format) + ']';
		}

		IRange IRange.Intersection(IRange a)
		{
			return this.Intersection(a);
		}

		IRange IRange.Union(IRange a)
		{
			return this.Union(a);
		}

		IRange IRange.Union(IRange a, bool b)
		{
			return this.Union(a, b);
		}
	}

	public class Range<T>: IRange<T> where T: IComparable<T>, IEquatable<T>, IComparable
	{
		private T lowValue;

		private T highValue;

		public T Low => lowValue;

		public T High => highValue;

		/// <summary>
		/// Inclusive at both ends through CompareTo: for Range&lt;int&gt;(1, 5), 1 and 5 are
		/// included and 6 is not.
		/// </summary>
		public bool Includes(T d)
		{
			if (d.CompareTo(lowValue) >= 0)
			{
				return d.CompareTo(highValue) <= 0;
			}
			return false;
		}

		/// <summary>
		/// The exact complement of Includes(T): true below lowValue or above highValue.
		/// </summary>
		public bool Excludes(T d)
		{
			if (d.CompareTo(lowValue) >= 0)
			{
				return d.CompareTo(highValue) > 0;
			}
			return true;
		}

		public bool Includes(IRange<T> d)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool Excludes(IRange<T> d)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public T Limit(T d)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool Intersects(IRange<T> r)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IRange<T> Intersection(IRange<T> r)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IRange<T> Union(IRange<T> r)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IRange<T> Union(IRange<T> r, bool strict)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public Range(T low, T high)
		{
			this.lowValue = low;
			this.highValue = high;
		}
	}
}
