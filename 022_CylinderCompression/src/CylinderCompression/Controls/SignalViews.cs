/*
 * Names three signal views with fixed integer values 0 to 2.
 */
namespace CylinderCompression.Controls
{
    public enum SignalViews
    {
        RawSignal = 0,
        LpSignal = 1,
        Normal = 2,
    }
}
