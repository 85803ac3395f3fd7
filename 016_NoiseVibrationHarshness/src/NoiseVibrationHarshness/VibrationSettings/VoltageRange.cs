/*
 * Describes sensor voltage ranges tied to vehicle locations and builds the list a sensor can
 * choose from. VoltageRange pairs a RangeD with display text and an Index that serves as the
 * location and as the key saved under SensorLocation; lookups match on that Index, with the engine
 * compartment as the load fallback. VoltageRangeCollection rebuilds its list on each read from the
 * sensor's own location ranges, extra ranges looked up by sensor name and, in advanced mode,
 * device ranges whose upper bound lies between 0.05 and 2.0. Those device ranges are numbered
 * upward from HiddenFromSpirit and labelled from the sensor and calibration value.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using Velbebex;
using Velbebex.Common;
using Velbebex.Automotive.DSP;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using BrivaVik;
using BrivaVik.Ranges;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.VibrationSettings
{
  /// <summary>
  /// This class holds the voltage range of an NVH box sensor location
  /// </summary>
  public class VoltageRange : IVoltageRange
  {
    public const string UnlocalizedEngineCompartmentString = "Engine compartment";
    public const string UnlocalizedPassengerCompartmentString = "Passenger compartment";
    public const string UnlocalizedDriveTrainString = "Drive train";
    public const string UnlocalizedBodyString = "Body";
    public const string UnlocalizedChassisString = "Chassis";
    public const string UnlocalizedSuspensionString = "Suspension";
    
    /// <summary>
    /// Used as the read default for SensorLocation and by GetDefaultVoltageRange; it is matched
    /// against Index, not used as a list position.
    /// </summary>
    public const int DefaultVoltageRangeIndex = 1;

    public VoltageRange( RangeD voltageRange, string text, LocationWithinVehicle locationWithinVehicle )
      : this( voltageRange, text, (int)locationWithinVehicle )
    {
    }

    // Please Note that this is only used in the created (hidden) list of additional location voltage ranges
    public VoltageRange( RangeD voltageRange, SensorInput aSensorInput, double calibrationValue, LocationWithinVehicle locationWithinVehicle )
      : this( voltageRange, aSensorInput, calibrationValue, (int)locationWithinVehicle )
    {
    }

    /// <summary>
    /// The text is derived from range, sensor and calibration value before chaining to the basic
    /// constructor.
    /// </summary>
    private VoltageRange( RangeD aRangeD, SensorInput aSensorInput, double aCalibrationValue, int locationVehicle )
      : this( aRangeD, DeriveDescription( aRangeD, aSensorInput, aCalibrationValue ), locationVehicle )
    {
    }

    private VoltageRange( RangeD voltageRange, string text, int locationIndex )
    {
      this.Range = voltageRange;
      this.Text = text;
      this.Index = locationIndex;
    }

    public int Index { get; set; }

    public RangeD Range { get; set; }

    // e.g. engine compartment etc.
    public string Text { get; set; }

    /// <summary>
    /// This will load the correct voltage range from the xml file.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="voltageRanges"></param>
    /// <returns> the voltage range loaded (related node) or the engine compartment one otherwise</returns>
    public static IVoltageRange LoadXml( XmlNode node, IEnumerable<IVoltageRange> voltageRanges )
    {
      // The sequence is materialised once because it may be searched twice.
      var lVoltageRanges = voltageRanges.ToArray();
      // A missing SensorLocation node reads as index 1.
      var index = XmlHelper.ReadNode( node, "SensorLocation", VoltageRange.DefaultVoltageRangeIndex );
      var result = VoltageRange.GetVoltageRange( lVoltageRanges, index );

      // An index that matches no range falls back to engine compartment, which is itself null when
      // no range has that Index.
      if ( result == null )
      {
        result = VoltageRange.GetVoltageRange( lVoltageRanges, LocationWithinVehicle.EngineCompartment );
      }

      return result;
    }

    public static IVoltageRange GetVoltageRange( IEnumerable<IVoltageRange> voltageRanges, int index )
    {
      // The first match wins when several ranges share an Index; no match gives null.
      return voltageRanges.FirstOrDefault( lVoltageRange => { return lVoltageRange.Index == index; } );
    }

    public static IVoltageRange GetVoltageRange( IEnumerable<IVoltageRange> voltageRanges, LocationWithinVehicle locationWithinVehicle )
    {
      return GetVoltageRange( voltageRanges, (int)locationWithinVehicle );
    }

    public static IVoltageRange GetDefaultVoltageRange( IEnumerable<IVoltageRange> voltageRanges )
    {
      return GetVoltageRange( voltageRanges, VoltageRange.DefaultVoltageRangeIndex );
    }

    public void SaveXml( XmlWriter writer )
    {
      // Only Index is written; Range and Text are recovered on load by matching it in a freshly
      // built range list.
      XmlHelper.WriteNode( writer, "SensorLocation", this.Index );
    }

    /// <summary>
    /// All three of Index, Range and Text must match, so two ranges with one location but different
    /// text are unequal.
    /// </summary>
    public override bool Equals( object obj )
    {
      var other = obj as VoltageRange;

      if ( other != null )
      {
        if ( other.Index == this.Index )
        {
          if ( other.Range.Equals(this.Range) )
          {
            if ( other.Text == this.Text )
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    public override int GetHashCode()
    {
      var hashCode = -1712615141;
      hashCode = hashCode * -1521134295 + this.Index.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<RangeD>.Default.GetHashCode(this.Range);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Text);
      return hashCode;
    }

    private static int FriendlyRoundValueToFiveDb( double value )
    {
      // Rounds to the nearest multiple of 5 with halves away from zero, e.g. 47.5 gives 9.5, then
      // 10, then 50, and -2.5 gives -0.5, then -1, then -5.
      return (int)(5 * Math.Round(value / 5, MidpointRounding.AwayFromZero));
    }

    private static string DeriveDescription( RangeD aRangeD, SensorInput aSensorInput, double aCalibrationValue )
    {
      // Microphones show the dB of the range length divided by 4096 up to the dB of the upper
      // bound, both rounded to 5 dB; other sensors show the upper bound converted to g with the
      // calibration value, unrounded.
      if ( aSensorInput.IsMicrophone )
      {
        var lNoiseFloor = FriendlyRoundValueToFiveDb( SoundPressureConverter.TransformToDecibels( (float)( aRangeD.Length / 4096.0f ) ) );
        var lMicRange = FriendlyRoundValueToFiveDb( SoundPressureConverter.TransformToDecibels( (float)( aRangeD.High ) ) );
        return $"{lNoiseFloor} - {lMicRange} dB";
      }
      else
      {
        var lGraceFullMaximumG = AccelerationUnitConverter.ConvertVoltageToGForce( aRangeD.High, aCalibrationValue );
        return $"+/- {lGraceFullMaximumG}";
      }
    }
  }

  public class VoltageRangeCollection
  {
    private VoltageRangeCollection( RangeD[] aDevicesVoltageRanges, bool aAdvancedMode, SensorInput aSensorInput, double aCalibrationValue, IFeaturesLookupBehaviour aFeaturesLookupBehavior )
    {
      this.m_DevicesVoltageRanges = aDevicesVoltageRanges;
      this.m_AdvancedMode = aAdvancedMode;
      this.SensorInput = aSensorInput;
      this.CalibrationValue = aCalibrationValue;
      this.m_FeaturesLookupBehavior = aFeaturesLookupBehavior;
    }
    public IVoltageRange[] VoltageRanges
    {
      // Rebuilt on every read, so each access returns new advanced-mode instances; comparisons
      // rely on VoltageRange.Equals.
      get
      {
        var lLocationWithinVehicle = LocationWithinVehicle.EngineCompartment;

        var lResult = new List<IVoltageRange>();
        // The flag is true whenever the lookup behaviour is not a FeaturesLookupBehaviour or a
        // type derived from it.
        lResult.AddRange( this.SensorInput.LocationVoltageRanges( !( m_FeaturesLookupBehavior is FeaturesLookupBehaviour ) ) );
        lResult.AddRange( GetAdditionalVoltageRanges( this.SensorInput.Name ) );

        if ( this.m_AdvancedMode )
        {
          // Device ranges get consecutive indices from HiddenFromSpirit in filter order, so a
          // saved index points to a position among the filtered device ranges.
          lLocationWithinVehicle = LocationWithinVehicle.HiddenFromSpirit;

          // The bounds are inclusive: a High of 0.05 or 2.0 is kept, 5.0 is dropped.
          lResult.AddRange( ( ( this.m_DevicesVoltageRanges.Where( voltageRange => voltageRange.High >= VoltageRangeCollection.MinimumRelevantGLevel && voltageRange.High <= VoltageRangeCollection.MaximumRelevantGLevel ) )
            .Select( voltageRange =>
            {
              return new VoltageRange( voltageRange, this.SensorInput, this.CalibrationValue, lLocationWithinVehicle++ );
            } ) ) );
        }

        return lResult.ToArray();
      }
    }

    private IVoltageRange[] GetAdditionalVoltageRanges( string sensorInputName )
    {
      // Extra ranges come from the additional-locations lookup keyed by the sensor name.
      return m_FeaturesLookupBehavior.AdditionalLocationsLookup.GetVoltageRanges( sensorInputName ).ToArray();
    }

    public static VoltageRangeCollection Create( RangeD[] devicesVoltageRanges, bool advancedMode, SensorInput aSensorInput, double calibrationValue, IFeaturesLookupBehaviour aFeaturesLookupBehavior )
    {
      return new VoltageRangeCollection( devicesVoltageRanges, advancedMode, aSensorInput, calibrationValue, aFeaturesLookupBehavior );
    }

    private const double MinimumRelevantGLevel = 0.05;

    private const double MaximumRelevantGLevel = 2.0;

    private readonly RangeD[] m_DevicesVoltageRanges;
    private readonly bool m_AdvancedMode;
    /// <summary>
    /// Sensor and calibration value are fixed at creation, so labels keep that value even if the
    /// box's calibration changes later.
    /// </summary>
    private readonly SensorInput SensorInput;
    private readonly double CalibrationValue;
    private readonly IFeaturesLookupBehaviour m_FeaturesLookupBehavior;
  }
}
