/*
 * Holds an array of cylinder events as one result entry.
 */
namespace CylinderCompression.Analyser
{
    public struct CylinderResult
    {
        public CylinderEvent[] Events;
    }
}
