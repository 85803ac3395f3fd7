/*
 * Declares the shared vibration analysis settings: advanced options, channel and NVH hardware
 * configuration, display mode and channels, tach input, OBD logging and the current results.
 * Changes reach other code through events and through Add and Remove listener pairs for
 * configuration, horizontal range, advanced mode, wizard, OBD logging, display mode and function
 * generator state. It also listens for tach input changes, saves and loads itself as XML, and
 * supplies unit, voltage range and file version lookups.
 */
using System;
using System.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD;
using Velbebex.Devices;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.VibrationSettings
{
	/// <summary>
	/// Enumerates the axis orientation
	/// settings available to the user,
	/// these can be set independently
	/// from regular settings only through
	/// the use of the Advanced Settings page.
	/// </summary>
	public enum AxisOrientation
	{
		Pos,
		Neg,
	}

	/// <summary>
	/// Enumerates the various display modes available
	/// </summary>
	public enum DisplayMode
	{
		Single,
		VectorSum, 
		Average,
		Peak
	}

	/// <summary>
	/// Because this is a struct, each listener added with AddFunctionGeneratorListener gets its own
	/// copy, and changes a listener makes to that copy do not reach the sender.
	/// </summary>
	public struct FunctionGeneratorState
	{
		public bool Active;

		public bool Muted;
	}

	public interface IVibrationSettings: Tach.ITachInputChangedListener
	{
		event Action<bool> NotifyAdvancedModeChanged;
		event Action NotifyConfigurationChanged;

		/// <summary>
		/// Fired when the user clicks the cancel button.
		/// </summary>
		event Action PerformCancellationRequest;

		event EventHandler CalculateRoadSpeedChanged;

		#region Properties

		AdvancedOptions AdvancedOptions { get; }

		int SampleRate { get; }


		bool AdvancedMode { get; set; }


		bool EnableNvhWizard { get; set; }

		bool CalculateRoadSpeed { get; set; }

		SensorSetupItem[] AvailableSensorSetups { get; }

		// No get is used.
		FunctionGeneratorState FunctionGeneratorState { set; }

		bool IsIepe { get; }

		/// <summary>
		/// VibrationAnalyserResultsHelpers maps a results channel index to a box index through
		/// ChannelConfig.ConfigurationBehaviour.GetInterfaceIndex.
		/// </summary>
		ChannelConfiguration<NvhChannelConfigurationBehaviour> ChannelConfig { get; }

		/// <summary>
		/// NvhBoxConfigurations is indexed by that box index, and each box supplies the microphone
		/// flag, voltage range and calibration value used to scale amplitudes.
		/// </summary>
		NvhHardwareConfiguration NvhHardwareConfiguration { get; }

		// Hardware Setup Information
		IConverter Converter { get; set; }

		// Setup Information
		DisplayMode CurrentDisplayMode { get; set; }
		List<DisplayChannel> DisplayChannels { get; }

		IFileLoadingBehaviour FileLoadingBehavior { get; set; }

		IFeaturesLookupBehaviour FeaturesLookupBehavior { get; }

		/// <summary>
		/// The tach type.
		/// </summary>
		TachInputTypes TachInputType { get; }

		// Results
		VibrationAnalyserAllChannelResults CurrentResultsSet { get; set; }

		//Record
		bool ObdLoggingEnabled { get; set; }

		CustomObdiiStoringClass CustomObdiiStoringClass { get; }

		DataTypes.TireCorrectionFactorsLookup TireCorrectionFactorLookup { get; }

		#endregion

		void AddConfigurationListener(Action aConfigurationDelegate);
		void RemoveConfigurationListener(Action aConfigurationDelegate);
		// Normal signal band pass
		void AddHorizontalRangeListener(Action<RangeD> aHorizontalRangeChangedDelegate);
		void RemoveHorizontalRangeListener(Action<RangeD> aHorizontalRangeChangedDelegate);
		// Advanced Mode
		void AddAdvancedModeListener(Action<bool> aAdvancedModeChangedDelegate);
		void RemoveAdvancedModeListener(Action<bool> aAdvancedModeChangedDelegate);

		void AddEnableNvhWizardListener(Action<bool> aEnableNvhWizardChangedDelegate);
		void RemoveEnableNvhWizardListener(Action<bool> aEnableNvhWizardChangedDelegate);

		void AddEnableObdLoggingListener(Action<bool> aEnableObdLoggingChangedDelegate);
		void RemoveEnableObdLoggingListener(Action<bool> aEnableObdLoggingChangedDelegate);

		// Display Mode
		void AddDisplayModeListener(Action<DisplayMode> displayModeChangedDelegate);
		void RemoveDisplayModeListener(Action<DisplayMode> displayModeChangedDelegate);

		// FunctionGenerator
		void AddFunctionGeneratorListener(Action<FunctionGeneratorState> functionGeneratorAction);
		void RemoveFunctionGeneratorListener(Action<FunctionGeneratorState> functionGeneratorAction);

		DeviceConfig.DeviceSetupRequest GetDeviceSetupRequest(IConverter converter);

		List<UIDisplayMode> GetAvailableDisplayModes();

		void SaveXml(System.Xml.XmlWriter writer, FileSavingDestination savingDestination);
		/// <summary>
		/// The flag corresponds to FileSavingDestination.SavingToPddataFile on the SaveXml side.
		/// </summary>
		void LoadXml(System.Xml.XmlNode node, bool isLoadedFromPdDataFile);

		void ResetDisplayChannels();

		void ResetHorizontalRange();

		/// <summary>
		/// VibrationAnalyserResultsHelpers uses the High end of a box's VoltageRange.Range as the
		/// calibration scale.
		/// </summary>
		VoltageRangeCollection GetAvailableVoltageRanges(NvhBoxConfiguration nvhBoxConfiguration);

		/// <summary>
		/// forTimeDomain defaults to false; C# compiles optional defaults into each call site, so
		/// changing the default needs callers rebuilt.
		/// </summary>
		SIUnitBase GetConversionUnits(int channel, bool forTimeDomain = false);
		/// <summary>
		/// The returned NvhFileVersion is the type that IEngine, IPulleyValues and ITransmission
		/// take when reading binary.
		/// </summary>
		NvhFileVersion CreateNvhFileVersion(Version version);
		void SetDefaultConfiguration();
		/// <summary>
		/// gScale is an AccelerationUnitType (G, DbG or Ms2), and the advanced options tag constant
		/// for it also reads GScale.
		/// </summary>
		SIUnitBase GetAccelerationUnit(AccelerationUnitType gScale, bool forTimeDomain = false);
		SIUnitBase GetSoundPressureUnit(SPLWeighting splWeighting);
	}
}
