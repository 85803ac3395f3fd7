/*
 * Gathers one sensor channel's samples and the descriptive fields needed to write it out through
 * AtfxTools, taking everything from an NVH box configuration at construction. The constructor maps
 * the sensor orientation to the AtfxTools enum and picks sound pressure or acceleration from the
 * microphone flag. From that configuration it also derives the quantity name, description, box
 * name and location. Only QuantityName and QuantityDescription can change afterwards; every other
 * field is readonly.
 */
using AtfxEnums = AtfxTools.AtfxEnums;
namespace NoiseVibrationHarshness.AtfxExport
{
  using System;
  using System.Collections.Generic;
  using AtfxTools;
  using MelnoZa.Common.Interfaces;
  using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
  using Sensor = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

  public class UngroupedChannelData
  {
    private readonly ComponentData<double> componentData;
    private readonly AtfxEnums.UnitType unitType;
    private readonly string nvhBoxName;
    private readonly string interfaceName;
    private readonly string sensorName;
    private readonly string nvhBoxNotes;
    private readonly string location;
    private readonly AtfxEnums.Orientation orientation;
    private readonly NvhBoxMode nvhBoxMode;
    private readonly bool sensorIsAMicrophone;
    private string quantityDescription;
    private string quantityName;

    public UngroupedChannelData(IEnumerable<double> sensorValues, string componentDataName, NvhBoxConfiguration nvhBoxConfiguration)
    {
      this.interfaceName = nvhBoxConfiguration.Interface.Name;
      this.sensorName = nvhBoxConfiguration.Sensor.Name;
      this.nvhBoxNotes = nvhBoxConfiguration.Sensor.Notes;
      this.orientation = GetAtfxOrientationFor(nvhBoxConfiguration.Sensor.SensorOrientation);
      this.nvhBoxMode = nvhBoxConfiguration.NvhBoxMode;
      this.sensorIsAMicrophone = nvhBoxConfiguration.Sensor.IsMicrophone;
      // Must come after the microphone flag is stored, and before the next two lines, which read
      // UnitType and would otherwise see an unset value.
      this.unitType = this.SensorIsAMicrophone ? AtfxEnums.UnitType.SoundPressure : AtfxEnums.UnitType.Acceleration;
      // These are only defaults; the public setters let a caller replace the name and description
      // later.
      this.QuantityName = this.UnitType == AtfxEnums.UnitType.SoundPressure ? "Microphone" : "Accelerometer";
      this.QuantityDescription = this.UnitType == AtfxEnums.UnitType.SoundPressure ? "Noise data" : "Vibration data";
      // Any mode other than ThreeAxis is labelled Single.
      this.nvhBoxName = NvhBoxNvhBoxMode == NvhBoxMode.ThreeAxis ? "Three Axis" : "Single";
      this.location = GetLocationFrom(nvhBoxConfiguration.VoltageRange);
      this.componentData = AtfxTools.ComponentData.Create(componentDataName, sensorValues, false);
    }

    public ComponentData<double> ComponentData => this.componentData;

    public AtfxEnums.UnitType UnitType => this.unitType;

    public string NvhBoxName => this.nvhBoxName;

    public string InterfaceName => this.interfaceName;

    public string SensorName => this.sensorName;

    public string NvhBoxNotes => this.nvhBoxNotes;

    public string Location => this.location;

    public AtfxEnums.Orientation Orientation => this.orientation;

    public NvhBoxMode NvhBoxNvhBoxMode => this.nvhBoxMode;

    public bool SensorIsAMicrophone => this.sensorIsAMicrophone;

    public string QuantityDescription
    {
      get => this.quantityDescription;
      set => this.quantityDescription = value;
    }

    public string QuantityName
    {
      get => this.quantityName;
      set => this.quantityName = value;
    }

    private static AtfxEnums.Orientation GetAtfxOrientationFor(Sensor.SensorOrientation value)
    {
      switch (value)
      {
        case Sensor.SensorOrientation.Unspecified:
          return AtfxEnums.Orientation.Unspecified;
        case Sensor.SensorOrientation.ForeAft:
          return AtfxEnums.Orientation.ForeAft;
        case Sensor.SensorOrientation.Vertical:
          return AtfxEnums.Orientation.Vertical;
        case Sensor.SensorOrientation.Lateral:
          return AtfxEnums.Orientation.Lateral;
      }

      // Reached for any orientation outside the four mapped cases, so a new sensor orientation
      // needs a matching case here or construction throws.
      throw new ArgumentOutOfRangeException(nameof(value), value, null);
    }

    private static string GetLocationFrom(IVoltageRange range)
    {
      // Indices 0, 1 and 1000 to 1003 have fixed location labels; any other index, for example 2,
      // falls back to the range's own Text.
      switch (range.Index)
      {
        case 0:
          return "Engine compartment";
        case 1:
          return "Passenger compartment";
        case 1000:
          return "Drive train";
        case 1001:
          return "Body";
        case 1002:
          return "Chassis";
        case 1003:
          return "Suspension";
        default:
          return range.Text;
      }
    }
  }
}
