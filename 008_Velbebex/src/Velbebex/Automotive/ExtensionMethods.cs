/*
 * Converts speeds between km/h and mph by fixed multipliers; for example, 100 km/h becomes about
 * 62.14 mph.
 */
using System.Runtime.CompilerServices;

namespace Velbebex.Automotive
{
  public static class ExtensionMethods
  {
    [MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
    public static double ConvertKphToMph(this double value)
    {
      return value * 0.621371192237330;
    }

    [MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
    public static double ConvertMphToKph(this double value)
    {
      return value * 1.6093440000000103;
    }
  }
}
