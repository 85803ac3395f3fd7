/*
 * Holds one NVH box's interface, sensor input, mode and voltage range, and keeps its effective
 * CalibrationValue in step with three candidates: a value loaded from file, a calibrated value and
 * a default from the injected ICalibrationCalculation. Every setter of a candidate recomputes
 * CalibrationValue through GetChosenCalibrationValue, which prefers file over calibrated over
 * default and treats 0.0 or NaN as absent. Changing Interface or Sensor clears the file and
 * calibrated candidates and recomputes the default; a Sensor change also rebuilds the interface
 * and raises NotifySensorChanged. LoadNvhBoxConfigurations builds one configuration per NVHBox XML
 * node, and SaveXml writes that node back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BrivaVik.Ranges;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using System.Linq;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
  public class NvhBoxConfiguration
  {
    /// <summary>
    /// Raised last in the Sensor setter, after the interface and calibration values are settled,
    /// with this configuration and the new sensor.
    /// </summary>
    public event Action<NvhBoxConfiguration, SensorInput> NotifySensorChanged;

    /// <summary>
    /// Changing this value clears the Calibration and LoadedFile values and recalculates the default value.
    /// </summary>
    public NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface Interface
    {
      get
      {
        return m_Interface;
      }
      set
      {
        // Only an equal value returns early, so re-assigning the same interface keeps any loaded
        // or calibrated value.
        if ( ( this.m_Interface == null && value == null ) || ( this.m_Interface != null && this.m_Interface.Equals( value ) ) )
        {
          return;
        }
        this.m_Interface = value;
        // Both non-default candidates are cleared before the default is recomputed, so the new
        // default becomes the effective value; each clear also recomputes CalibrationValue along
        // the way.
        this.ClearCalibratedValue();
        this.ClearLoadedFileValue();

        SetDefaultCalibrationValues();
      }
    }
    /// <summary>
    /// Changing this value will recalculate the Calibration, and clear any LoadedFile value.
    /// </summary>
    public SensorInput Sensor
    {
      get
      {
        return m_Sensor;
      }
      set
      {
        // Same early return as Interface: an equal sensor changes nothing and raises no event.
        if ( ( this.m_Sensor == null && value == null ) || ( this.m_Sensor != null && this.m_Sensor.Equals( value ) ) ) return;

        this.m_Sensor = value;
        // UpdateInterface assigns through the Interface setter, which clears values and recomputes
        // the default only if the rebuilt interface differs.
        UpdateInterface();
        // Clearing here covers the case where the rebuilt interface equals the old one and the
        // Interface setter returned early.
        this.ClearCalibratedValue();
        // If the user changes this value...assume we don't want to load the old value
        this.ClearLoadedFileValue();
        SetDefaultCalibrationValues();

        // Notify users of sensor change
        this.NotifySensorChanged?.Invoke( this, value );
      }
    }
    /// <summary>
    /// The 'CalibrationValue' property is the real value that we calibrate to.
    /// if there is a value loaded from file, use it.
    /// otherwise if there is a calibrated value, use it
    /// otherwise use the default value.
    /// </summary>
    public double CalibrationValue
    {
      get;
      // Only UpdateCalibrationValue writes this, and every caller passes
      // GetChosenCalibrationValue, so it always reflects the current three candidates.
      private set;
    }

    /// <summary>
    /// Setting this rebuilds nothing and recomputes no calibration; it takes effect on the next
    /// UpdateInterface, which hands it to AxesCreator.
    /// </summary>
    public NvhBoxMode NvhBoxMode { get; set; }

    public IVoltageRange VoltageRange { get; set; }

    #region Construction

    /// <summary>
    /// Fields are assigned directly, bypassing the Interface and Sensor setters, so construction
    /// clears nothing and raises no event; the calculation must be stored before
    /// SetDefaultCalibrationValues runs.
    /// </summary>
    private NvhBoxConfiguration( ICalibrationCalculation calibrationCalculation, NvhBoxMode mode, NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface iInterface, SensorInput sensorInput, IVoltageRange voltageRange, IFeaturesLookupBehaviour aFeaturesLookupBehavior, IConverter converter )
    {
      this.m_calibrationCalculation = calibrationCalculation;

      this.NvhBoxMode = mode;
      this.VoltageRange = voltageRange;
      this.m_Interface = iInterface;
      this.m_Sensor = sensorInput;
      this.m_FeaturesLookupBehavior = aFeaturesLookupBehavior;

      this.m_Converter = converter;

      // With both other candidates still 0.0, CalibrationValue starts as the calculated default,
      // or the sensor-type fallback if that default is 0.0 or NaN.
      SetDefaultCalibrationValues();
    }

    public static NvhBoxConfiguration CreateNvhBoxConfiguration( ICalibrationCalculation calibrationCalculation, NvhBoxMode mode, NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface iInterface, SensorInput sensorInput, IVoltageRange voltageRange, IFeaturesLookupBehaviour aFeaturesLookupBehavior, IConverter converter )
    {
      return new NvhBoxConfiguration( calibrationCalculation, mode, iInterface, sensorInput, voltageRange, aFeaturesLookupBehavior, converter );
    }

    #endregion
    /// <summary>
    /// Compares interface, sensor and mode only; calibration values and voltage range are ignored,
    /// so boxes differing only in calibration are equal. This instance's Interface and Sensor must
    /// be non-null.
    /// </summary>
    public override bool Equals( object obj )
    {
      NvhBoxConfiguration lOther = obj as NvhBoxConfiguration;
      if ( lOther != null )
      {
        if ( this.Interface.Equals( lOther.Interface ) )
        {
          if ( this.Sensor.Equals( lOther.Sensor ) )
          {
            if ( this.NvhBoxMode.Equals( lOther.NvhBoxMode ) )
            {
              return true;
            }
          }
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Hashes the same three members as Equals; the default comparer yields 0 for a null interface
    /// or sensor.
    /// </summary>
    public override int GetHashCode()
    {
      var hashCode = 1869879956;
      hashCode = hashCode * -1521134295 + EqualityComparer<NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface>.Default.GetHashCode( this.Interface );
      hashCode = hashCode * -1521134295 + EqualityComparer<SensorInput>.Default.GetHashCode( this.Sensor );
      hashCode = hashCode * -1521134295 + this.NvhBoxMode.GetHashCode();
      return hashCode;
    }

    public Tuple<NvhBoxMode, string, string> ToTuple()
    {
      // Keeps only the text before the first space of each name, e.g. "Box A" gives "Box"; a name
      // without spaces is kept whole.
      return new Tuple<NvhBoxMode, string, string>( this.NvhBoxMode, this.Interface.Name.Split( ' ' )[0], this.Sensor.Name.Split(' ' )[ 0 ] );
    }

    /// <summary>
    /// Builds the interface from the current interface, sensor and an AxesCreator for the current
    /// mode, then assigns it through the setter so its reset rules apply.
    /// </summary>
    public void UpdateInterface()
    {
      var lInterface = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface.CreateInterface( this.Interface, this.Sensor, new AxesCreator( this.NvhBoxMode, this.m_Converter ) );

      Interface = lInterface;
    }


    /// <summary>
    /// 0.0 counts as absent, so after clearing, the file value or the default becomes effective.
    /// </summary>
    public void ClearCalibratedValue()
    {
      var lCalibratedValue = 0.0;
      this.SetCalibratedValue( lCalibratedValue );
    }

    /// <summary>
    /// Passing 0.0 or NaN makes the calibrated candidate count as absent rather than chosen.
    /// </summary>
    public void SetCalibratedValue( double value )
    {
      this.m_CalibratedValue = value;
      this.UpdateCalibrationValue( this.GetChosenCalibrationValue() );
    }

    public void ClearLoadedFileValue()
    {
      var lLoadedFileCalibrationValue = 0.0;
      SetLoadedFileValue( lLoadedFileCalibrationValue );
    }

    /// <summary>
    /// A file value other than 0.0 or NaN outranks the calibrated one, e.g. file 0.05 with
    /// calibrated 0.04 gives CalibrationValue 0.05.
    /// </summary>
    public void SetLoadedFileValue( double value )
    {
      this.m_LoadedFileCalibrationValue = value;
      this.UpdateCalibrationValue( this.GetChosenCalibrationValue() );
    }

    public void SetDefaultCalibrationValues()
    {
      // Interface and Sensor are read at call time, so the default follows whatever is currently
      // assigned.
      this.m_DefaultCalibratedValue = this.m_calibrationCalculation.GetCalibrationValue( this.Interface, this.Sensor );
      this.UpdateCalibrationValue( this.GetChosenCalibrationValue() );
    }

    public VoltageRangeCollection GetVoltageRangeCollection( RangeD[] devicesVoltageRanges, bool advancedMode )
    {
      // The collection stores the CalibrationValue at call time; later calibration changes do not
      // reach a collection already created.
      return VoltageRangeCollection.Create( devicesVoltageRanges, advancedMode, this.Sensor, this.CalibrationValue, this.m_FeaturesLookupBehavior );
    }

    /// <summary>
    /// THIS IS TO BE USED FOR DE-BUG ONLY - NOT localized!!!
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return this.Interface.ToString() + this.Sensor.ToString();
    }

    public void SaveXml( XmlWriter writer )
    {
      XmlHelper.WriteStartNode( writer, NvhBoxConfigurationXmlNode );
      // Only the effective value is written, not the individual candidates, so a reload restores
      // it as a single file or calibrated value.
      XmlHelper.WriteNode( writer, NvhBoxCalibrationValueNodeName, this.CalibrationValue );

      this.VoltageRange.SaveXml( writer );

      this.Interface.SaveXml( writer );
      this.Sensor.SaveXml( writer );

      XmlHelper.WriteEndNode( writer );
    }

    /// <summary>
    /// Builds one configuration per NVHBox node in document order; the node index serves as the box
    /// index for mode selection, so with ThreeAxisPlusSingle only the first node can be three-axis.
    /// No nodes give an empty list.
    /// </summary>
    internal static List<NvhBoxConfiguration> LoadNvhBoxConfigurations( NvhChannelConfigurationBehaviour aNvhChannelConfigurationBehaviour, SensorSetup aSensorSetup, XmlNode settingsNode, List<NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface> aInterfaces, List<SensorInput> aSensorInputs, RangeD[] aDevicesVoltageRanges, bool aWasSavedInAdvancedMode, bool aNvhChannelEnabled, IFeaturesLookupBehaviour aFeaturesLookupBehavior, LegacyVoltageRangeSupportBase aLegacyVoltageRangeSupport, IConverter aConverter )
    {
      var lNvhBoxConfigurations = new List<NvhBoxConfiguration>();

      var lNvhNodes = XmlHelper.ReadNodes( settingsNode, NvhBoxConfigurationXmlNode );

      for ( var lNodeIndex = 0 ; lNodeIndex < lNvhNodes.Count ; lNodeIndex++ )
      {
        var lSensorInputs = new List<SensorInput>();
        // Each box gets its own deep copies of the sensor inputs so sensor state cannot be shared
        // between boxes; the interface list is new but holds the same interface references.
        aSensorInputs.ForEach( sensorInput => lSensorInputs.Add( sensorInput.DeepCopy() ) );

        var lNvhConfiguration = NvhBoxConfiguration.LoadXml( aSensorSetup, lNodeIndex, lNvhNodes[lNodeIndex], new List<NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface>( aInterfaces ), lSensorInputs, aDevicesVoltageRanges, aWasSavedInAdvancedMode, aNvhChannelEnabled, aFeaturesLookupBehavior, aLegacyVoltageRangeSupport, aConverter );

        lNvhBoxConfigurations.Add( lNvhConfiguration );
      }

      return lNvhBoxConfigurations;
    }

    private static NvhBoxConfiguration LoadXml( SensorSetup aSensorSetup, int aCurrentNode, XmlNode nvhBoxNode, List<NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface> interfaces, List<SensorInput> sensorInputs, RangeD[] aDevicesVoltageRanges, bool aWasSavedInAdvancedMode, bool aNvhChannelEnabled, IFeaturesLookupBehaviour aFeaturesLookupBehavior, LegacyVoltageRangeSupportBase aLegacyVoltageRangeSupport, IConverter aConverter )
    {
      // A missing calibration node reads as 0.0, which later counts as no stored value.
      var calibratedValue = XmlHelper.ReadNode( nvhBoxNode, NvhBoxCalibrationValueNodeName, 0.0 );

      var lInterface = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface.LoadXml( nvhBoxNode, interfaces );

      var lSensorInput = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor.SensorInput.LoadXml( nvhBoxNode, sensorInputs );

      // Ranges are labelled with the raw stored value, not the later chosen CalibrationValue; e.g.
      // a missing node passes 0.0 here.
      var lVoltageRangeCollection = VoltageRangeCollection.Create( aDevicesVoltageRanges, aWasSavedInAdvancedMode, lSensorInput, calibratedValue, aFeaturesLookupBehavior );

      // Legacy mode looks up the fixed legacy index and yields null when no range has that Index;
      // otherwise the saved SensorLocation is read with an engine compartment fallback.
      var lVoltageRangeIVoltageRange = aLegacyVoltageRangeSupport.LegacyEnabled ? 
        NoiseVibrationHarshness.VibrationSettings.VoltageRange.GetVoltageRange( lVoltageRangeCollection.VoltageRanges, aLegacyVoltageRangeSupport.LegacyIndex ) : 
        NoiseVibrationHarshness.VibrationSettings.VoltageRange.LoadXml( nvhBoxNode, lVoltageRangeCollection.VoltageRanges );

      var lNvhBoxMode = CalculateNvhMode.GetNvhMode( aCurrentNode, aSensorSetup, lInterface, lSensorInput );
      // The calculation comes from the features lookup, so loaded boxes use its defaults.
      var lNvhBoxConfiguration = CreateNvhBoxConfiguration( aFeaturesLookupBehavior.CalibrationCalculation, lNvhBoxMode, lInterface, lSensorInput, lVoltageRangeIVoltageRange, aFeaturesLookupBehavior, aConverter );

      // A stored 0.0 or NaN is skipped and the default stays in effect; with the channel enabled
      // the value becomes the file candidate, which outranks any later SetCalibratedValue,
      // otherwise it becomes the calibrated candidate.
      if ( !( double.IsNaN( calibratedValue ) ) && calibratedValue != 0.0 )
      {
        if ( aNvhChannelEnabled )
        {
          lNvhBoxConfiguration.SetLoadedFileValue( calibratedValue );
        }
        else
        {
          lNvhBoxConfiguration.SetCalibratedValue( calibratedValue );
        }
      }

      return lNvhBoxConfiguration;
    }

    /// <summary>
    /// Checks candidates in the order file, calibrated, default, skipping any that is NaN or equals
    /// ValueIsNotSupported; e.g. file 0.0, calibrated 0.04 and default 0.108 give 0.04.
    /// </summary>
    private double GetChosenCalibrationValue()
    {
      double lChosenCalibrationValue;

      if ( !( double.IsNaN( this.m_LoadedFileCalibrationValue ) ) && this.m_LoadedFileCalibrationValue != ValueIsNotSupported )
      {
        lChosenCalibrationValue = this.m_LoadedFileCalibrationValue;
      }
      else if ( !( double.IsNaN( this.m_CalibratedValue ) ) && this.m_CalibratedValue != ValueIsNotSupported )
      {
        lChosenCalibrationValue = this.m_CalibratedValue;
      }
      else if ( !( double.IsNaN( this.m_DefaultCalibratedValue ) ) && this.m_DefaultCalibratedValue != ValueIsNotSupported )
      {
        lChosenCalibrationValue = this.m_DefaultCalibratedValue;
      }
      else
      {
        // Only this last branch reads Sensor, picking a fixed value by sensor type when all three
        // candidates are absent.
        lChosenCalibrationValue = this.Sensor.IsMicrophone ? DefaultCalibrationValueForMic : DefaultCalibrationValueForGForceSensor;
      }

      return lChosenCalibrationValue;
    }

    private void UpdateCalibrationValue( double calibrationValue )
    {
      this.CalibrationValue = calibrationValue;
    }

    private const string NvhBoxConfigurationXmlNode = "NVHBox";

    private const string NvhBoxCalibrationValueNodeName = "NVHBoxCalibration";

    /// <summary>
    /// 0.0 serves both as the cleared state and as the not-supported marker, so a calibration of
    /// exactly zero is never chosen.
    /// </summary>
    private const double ValueIsNotSupported = 0.0;

    //G-force 3-axis calibration value
    private const double DefaultCalibrationValueForGForceSensor = 0.036;

    //Microphone calibration dB calibration value 
    private const double DefaultCalibrationValueForMic = 0.100;

    private NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Interface m_Interface;
    private SensorInput m_Sensor;

    /// <summary>
    /// These three candidates start at 0.0, which means absent until set.
    /// </summary>
    private double m_CalibratedValue;
    private double m_LoadedFileCalibrationValue;
    private double m_DefaultCalibratedValue;
    private readonly ICalibrationCalculation m_calibrationCalculation;
    private readonly IFeaturesLookupBehaviour m_FeaturesLookupBehavior;
    /// <summary>
    /// Used only to build the AxesCreator in UpdateInterface.
    /// </summary>
    private readonly IConverter m_Converter;
}
}
