using System;

namespace QuavoRix
{
    /// <summary>
    /// The maker's seeded number sequence. Its one caller (016 VehicleTypeDefinitions) uses it to
    /// compute the name of a protected resource, a value held in a resource this source does not include: the
    /// sequence is not in this source, so creating one throws, and that caller treats the
    /// resource as absent.
    /// </summary>
    public class ZxRandom
    {
        public ZxRandom(int seed)
        {
            throw new NotSupportedException("ZxRandom: the sequence is held by the maker's library, which this source does not include.");
        }

        public int Next(int maxValue)
        {
            throw new NotSupportedException("ZxRandom: the sequence is held by the maker's library, which this source does not include.");
        }
    }
}
