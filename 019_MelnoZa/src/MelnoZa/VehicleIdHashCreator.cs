/*
 * Turns a vehicle ID into an int with a multiply-by-31 string hash, then XORs in one of two
 * constants chosen by the device flag.
 */
namespace MelnoZa
{
  public static class VehicleIdHashCreator
  {
    public static int CreateHash(string vehicleId, bool sourcedFromObdDevice) 
    {
      return CalculateHash(vehicleId) ^ (sourcedFromObdDevice ? 4912856 : 81894523);
    }

    private static int CalculateHash(string str)
    {
      // An empty string gives 23; "A" gives 23*31+65 = 778.
      int h = 0x17;
      for (int i = 0; i < str.Length; i++)
      {
        int v = str[i];
        h = unchecked((h * 31) + v);
      }
      return h;
    }
  }
}
