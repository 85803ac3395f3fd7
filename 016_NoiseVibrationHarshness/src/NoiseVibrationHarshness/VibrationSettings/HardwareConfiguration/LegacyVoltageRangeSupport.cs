/*
 * Tells the XML loader whether to pick each box's voltage range by a fixed legacy index instead of
 * reading the saved location; the base starts disabled with index 0.
 */
namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
  public class NoLegacyVoltageRangeSupport : LegacyVoltageRangeSupportBase
  {
    public NoLegacyVoltageRangeSupport() : base()
    {
      this.LegacyEnabled = false;
    }
  }

  public class LegacyVoltageRangeSupport : LegacyVoltageRangeSupportBase
  {
    public LegacyVoltageRangeSupport( int index ) : base()
    {
      this.LegacyEnabled = true;
      // The index is matched against IVoltageRange.Index in the built range list, not used as a
      // list position.
      this.LegacyIndex = index;
    }
  }

  public abstract class LegacyVoltageRangeSupportBase
  {
    internal bool LegacyEnabled { get; set; }

    internal int LegacyIndex { get; set; }

    protected LegacyVoltageRangeSupportBase()
    {
      this.LegacyEnabled = false;
      this.LegacyIndex = 0;
    }
  }
}
