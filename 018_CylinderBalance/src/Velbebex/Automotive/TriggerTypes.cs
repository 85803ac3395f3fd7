/*
 * Trigger source kinds; the members after InductiveCrankSensor = 5 take 6, 7 and 8.
 */
namespace Velbebex.Automotive
{
    public enum TriggerTypes
    {
        None,
        InductiveClamp,
        CapacitiveClamp,
        OpticalCrankSensor,
        InductiveCrankSensor = 5,
        CommonRailDiesel,
        PetrolInjector,
        PiezoClamp,
        DummyTrigger = 50
    }
}
