/*
 * Maps each tach input source to its ATFX name through AtfxName attributes, with fixed integer
 * values.
 */
namespace AtfxTools.AtfxEnums
{
    [AtfxName("TachInputType")]
    public enum TachInputType
    {
        [AtfxName("scanTool")]
        ScanTool = 0,
        [AtfxName("squareWave")]
        SquareWave = 1,
        [AtfxName("static")]
        Static = 2,
        [AtfxName("electricVehicle")]
        ElectricVehicle = 3
    }
}
