/*
 * Unit systems; the negative values UserDefined and Default sit apart from Metric and Imperial.
 */
namespace MelnoZa.Common
{
    public enum MeasurementSystems
    {
        UserDefined = -2,
        Default = -1,
        Metric =0,
        Imperial=1
    }
}
