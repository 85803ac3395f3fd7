/*
 * Kinds of WWH-OBD data identifier; Unknown (0) is the default.
 */
namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public enum WwhObdDidType
    {
        Unknown = 0,
        Custom = 1,
        Vin = 2,
        RoadSpeed = 3,
        EngineSpeed = 4,
    }
}
