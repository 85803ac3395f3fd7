using System.Collections.Generic;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Aftermarket
{
    /// <summary>
    /// Lookup of additional locations, which has no voltage ranges for the aftermarket.
    /// </summary>
    public class AftermarketAdditionalLocationsLookup : IAdditionalLocationsLookup
    {
        /// <summary>
        /// Never returns null, always an empty list, for any sensor.
        /// </summary>
        public List<IVoltageRange> GetVoltageRanges(string sensorId)
        {
            return new List<IVoltageRange>();
        }
    }
}
