/*
 * Licence names of the four plugins; all are lower case with spaces, except the upper-case NVH.
 */
namespace MelnoZa.Common.Licence
{
    public static class LicensePlugInNames
    {
        public const string Nvh = "NVH";
        public const string PropshaftBalancing = "propshaft balancing";
        public const string CylinderCompression = "cylinder compression";
        public const string BatteryTest = "battery test";
    }
}
