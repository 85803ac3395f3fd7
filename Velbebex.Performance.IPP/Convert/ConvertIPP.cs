using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Convert
{
    /// <summary>
    /// Registered for IConvert; no caller in this source converts through it yet.
    /// </summary>
    public class ConvertIPP : IConvert
    {
    }
}
