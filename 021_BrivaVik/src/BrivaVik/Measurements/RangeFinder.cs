using System;

using BrivaVik.Filters;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Measurements
{
	/// <summary>
	/// Scans arrays and values for certain conditions and if true, and returns ranges.
	/// </summary>
	public static class RangeFinder
	{
        /// <summary>Finds the ranges in the X<sub>range</sub> of the given <see cref="Signal"/> <paramref name="s"/> 
        /// for which the value is within the Y<sub>range</sub> (scaled and offset) and constructs a <see cref="RangeD"/> 
        /// array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="Signal"/> in which to search for ranges of values within the 
        /// Y<sub>range</sub></param>
        /// <param name="rangeY">the interest Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that fall within the given Y<sub>range</sub></returns>
        public static RangeD[] InRange(Signal s, RangeD rangeY)
        {
            // Dispatch by runtime type; SignalF narrows the range to RangeF, and unlisted types
            // throw NotSupportedException.
            if (s is SignalSB)
                return InRange((SignalSB)s, rangeY);
            if (s is SignalB)
                return InRange((SignalB)s, rangeY);
            if (s is SignalS)
                return InRange((SignalS)s, rangeY);
            if (s is SignalUS)
                return InRange((SignalUS)s, rangeY);
            if (s is SignalRS)
                return InRange((SignalRS)s, rangeY);
            if (s is SignalF)
                return InRange((SignalF)s, (RangeF)rangeY);
            if (s is SignalD)
                return InRange((SignalD)s, rangeY);
            throw new NotSupportedException();
        }

		/// <summary>Finds the ranges in the given <see cref="SignalSB"/> <paramref name="s"/> for which the value is within
		/// the given <paramref name="rangeY"/> and constructs a <see cref="RangeD"/> array out of the range objects found.</summary>
		/// <param name="s">the given <see cref="SignalSB"/> in which to search for ranges of values within the given <paramref name="rangeY"/></param>
		/// <param name="rangeY">the given Y<sub>range</sub></param>
		/// <returns>An array of <see cref="RangeD"/>s that resemble the ranges in the X<sub>range</sub> that are within the given <paramref name="rangeY"/></returns>
		public static RangeD[] InRange(SignalSB s, RangeD rangeY)
		{
			// The Y range is converted into raw sample units before scanning, so the comparison
			// runs on the stored data.
			RangeSB range = s.ConvertY(rangeY);
			RangeI[] rr = ArrayTools.InRange(s.Data, range);
            RangeD[] ranges = new RangeD[rr.Length];
            for (int i = 0; i < rr.Length; ++i)
            {
                // Index range to X range: OffsetX + range * ScaleX, using the range type's
                // operators.
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
		}

        /// <summary>Finds the ranges in the given <see cref="SignalB"/> <paramref name="s"/> for which the value is within
        /// the given <paramref name="rangeY"/> and constructs a <see cref="RangeD"/> array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="SignalB"/> in which to search for ranges of values within the given <paramref name="rangeY"/></param>
        /// <param name="rangeY">the given Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that resemble the ranges in the X<sub>range</sub> that are within the given <paramref name="rangeY"/></returns>
        public static RangeD[] InRange(SignalB s, RangeD rangeY)
        {
            RangeB range = s.ConvertY(rangeY);
            RangeI[] rr = ArrayTools.InRange(s.Data, range);
            RangeD[] ranges = new RangeD[rr.Length];
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
        }

        /// <summary>Finds the ranges in the given <see cref="SignalS"/> <paramref name="s"/> for which the value is within
        /// the given <paramref name="rangeY"/> and constructs a <see cref="RangeD"/> array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="SignalS"/> in which to search for ranges of values within the given <paramref name="rangeY"/></param>
        /// <param name="rangeY">the given Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that resemble the ranges in the X<sub>range</sub> that are within the given <paramref name="rangeY"/></returns>
        public static RangeD[] InRange(SignalS s, RangeD rangeY)
		{
			RangeS range = s.ConvertY(rangeY);
			RangeI[] rr = ArrayTools.InRange(s.Data, range);
            RangeD[] ranges = new RangeD[rr.Length];
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
		}

        /// <summary>Finds the ranges in the X<sub>range</sub> of the given <see cref="SignalRS"/> <paramref name="s"/> 
        /// for which the value is within the Y<sub>range</sub> (scaled and offset) and constructs a <see cref="RangeD"/> 
        /// array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="SignalRS"/> in which to search for ranges of values within the 
        /// Y<sub>range</sub></param>
        /// <param name="rangeY">the interest Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that fall within the given Y<sub>range</sub></returns>
        public static RangeD[] InRange(SignalRS s, RangeD rangeY)
        {
            // UnwrapC runs before Data is read. The scan is limited to the indices that cover the
            // signal's own X range.
            s.UnwrapC();
            RangeI[] rr = ArrayTools.InRange(s.Data, s.ConvertY(rangeY), new RangeI(s.ConvertX(s.RangeX.Low), s.ConvertX(s.RangeX.High)));
            RangeD[] ranges = new RangeD[rr.Length];            
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
        }

		/// <summary>Finds the ranges in the given <see cref="SignalUS"/> <paramref name="s"/> for which the value is within
		/// the given <paramref name="rangeY"/> and constructs a <see cref="RangeD"/> array out of the range objects found.</summary>
		/// <param name="s">the given <see cref="SignalUS"/> in which to search for ranges of values within the given <paramref name="rangeY"/></param>
		/// <param name="rangeY">the given Y<sub>range</sub></param>
		/// <returns>An array of <see cref="RangeD"/>s that resemble the ranges in the X<sub>range</sub> that are within the given <paramref name="rangeY"/></returns>
		public static RangeD[] InRange(SignalUS s, RangeD rangeY)
		{
			RangeUS range = s.ConvertY(rangeY);
			RangeI[] rr = ArrayTools.InRange(s.Data, range);
            RangeD[] ranges = new RangeD[rr.Length];            
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
		}

        /// <summary>Finds the ranges in the X<sub>range</sub> of the given <see cref="SignalF"/> <paramref name="s"/> 
        /// for which the value is within the Y<sub>range</sub> and constructs a <see cref="RangeD"/> 
        /// array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="SignalF"/> in which to search for ranges of values within the 
        /// Y<sub>range</sub></param>
        /// <param name="rangeY">the interest Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that fall within the given Y<sub>range</sub></returns>
        public static RangeD[] InRange(SignalF s, RangeF rangeY)
        {
            // Raw data is compared with rangeY directly, with no Y conversion, unlike the integer
            // signal types.
            RangeI[] rr = ArrayTools.InRange(s.Data, rangeY);
            RangeD[] ranges = new RangeD[rr.Length];
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
        }

        /// <summary>Finds the ranges in the given <see cref="SignalD"/> <paramref name="s"/> for which the value is within
        /// the given <paramref name="rangeY"/> and constructs a <see cref="RangeD"/> array out of the range objects found.</summary>
        /// <param name="s">the given <see cref="SignalD"/> in which to search for ranges of values within the given <paramref name="rangeY"/></param>
        /// <param name="rangeY">the given Y<sub>range</sub></param>
        /// <returns>An array of <see cref="RangeD"/>s that resemble the ranges in the X<sub>range</sub> that are within the given <paramref name="rangeY"/></returns>
        public static RangeD[] InRange(SignalD s, RangeD rangeY)
        {
            RangeI[] rr = ArrayTools.InRange(s.Data, rangeY);
            RangeD[] ranges = new RangeD[rr.Length];
            for (int i = 0; i < rr.Length; ++i)
            {
                ranges[i] = s.OffsetX + rr[i] * s.ScaleX;
            }
            return ranges;
        }        
	}
}
