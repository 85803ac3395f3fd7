/*
 * Looks up the voltage ranges available for a sensor, keyed by sensor id.
 */
using System.Collections.Generic;

namespace MelnoZa.Common.Interfaces
{
    public interface IAdditionalLocationsLookup
    {
        List<IVoltageRange> GetVoltageRanges(string sensorId);
    }
}
