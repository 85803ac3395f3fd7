/*
 * Declares the tach controller, which holds VCI connection state, vehicle and road speed settings
 * and the current gear. It pushes RPM, road speed and gear to ITachControllerListener objects
 * registered through its Add and Remove pairs. The source is one of four TachInputTypes, and
 * changes to it go to ITachInputChangedListener, which IVibrationSettings implements.
 */
using System;
using QuavoRix.EventTypes;
using Velbebex.Automotive.OBD;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Tach
{
	public interface ITachController : IDisposable
	{
		event ValueChangedEventHandler<VciConnectedState> VciConnectedStateChanged;
		/// <summary>
		/// Gear is offered both by this event and by ITachControllerListener.UpdateGear.
		/// </summary>
		event Action<int> GearChanged;

		string DeviceName { get; }
		VciConnectedState VciConnectedState { get; }
		RoadSpeedCalculator RoadSpeedCalculator { get; set; }
		VciAndProtocol VciSettings { get; set; }
		Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleType VehicleType { get; set; }
		int CurrentGear { get; set; }

		void SetTachInputType(TachInputTypes newType);
		void ConnectVci();
		void DisconnectVci();
		void RecreateVciCommunicationHandler();
		void AddEventListener(ITachControllerListener listener);
		void RemoveEventListener(ITachControllerListener listener);
		void AddVciCommunicationHandlerChangedListener(IVciCommunicationHandlerChangedListener listener);
		void RemoveVciCommunicationHandlerChangedListener(IVciCommunicationHandlerChangedListener listener);
		void AddTachInputChangedListener(ITachInputChangedListener listener);
		void RemoveTachInputChangedListener(ITachInputChangedListener listener);
		void SetPulsesPerRevolution(double value);
		void SetStaticRpm(double rpm);
		void SetRoadSpeedUnits(UnitBase unitBase);
		void Update(Signal optronicSignal);
		void AdvancedConfigurationFromApplicationDataFolderHasBeenUpdated();
		void SetRpmAndRoadSpeedToZero();
	}

	public interface ITachControllerListener
	{
		void UpdateRpm(double rpm);
		void UpdateRoadSpeed(VehicleSpeed roadSpeed);
		void UpdateGear(int gear);
	}

	public interface ITachInputChangedListener
	{
		void OnTachInputChanged(TachInputTypes tachInputType);
	}

	/// <summary>
	/// OBDScan has value 0, so a default TachInputTypes is OBDScan.
	/// </summary>
	public enum TachInputTypes
	{
		OBDScan,
		Square,
		Static,
		ElectricVehicleViaObd,
	}

	public enum VciConnectedState
	{
		Disconnected,
		Connecting,
		Connected,
		Unknown,
	}
}
