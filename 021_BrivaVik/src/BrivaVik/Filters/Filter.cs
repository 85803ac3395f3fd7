/*
 * Translates the library's WindowTypes values into the NorleFen.Performance window enum used when
 * filter coefficients are generated.
 */
using System;

namespace BrivaVik.Filters
{
    public class Filter
    {
        static public NorleFen.Performance.WindowType ConvertWindowType(WindowTypes type)
        {
            switch (type)
            {
                case WindowTypes.Bartlett:
                    return NorleFen.Performance.WindowType.Bartlett;

                case WindowTypes.Blackman:
                    return NorleFen.Performance.WindowType.Blackman;

                case WindowTypes.Hamming:
                    return NorleFen.Performance.WindowType.Hamming;

                case WindowTypes.Hann:
                    return NorleFen.Performance.WindowType.Hann;

                case WindowTypes.Rectangular:
                    return NorleFen.Performance.WindowType.Rectangular;

                // Any WindowTypes value without a case here is rejected with an ArgumentException
                // naming the parameter.
                default:
                    throw new System.ArgumentException("Unknown window type", "type");
            }
        }
    }
}
