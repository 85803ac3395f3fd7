/*
 * Declares small internal contracts for enable state, vehicle type, tach input selection and
 * refreshing. It also declares a powertrain editor host that listens to VCI state machine changes,
 * and enums for eight channel slots and an on/off state.
 */
using NoiseVibrationHarshness.Tach;

internal interface IEnableStateReceiver
{
	void SetEnabled(bool enabled);
}

internal interface IVehicleTypeHolder
{
	Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleType VehicleType { get; set; }
}

internal enum ChannelSlot
{
	Slot1,
	Slot2,
	Slot3,
	Slot4,
	Slot5,
	Slot6,
	Slot7,
	Slot8,
}

internal enum OnOffState
{
	Off,
	On,
}

internal interface ITachInputSelector
{
	void SetInputType(TachInputTypes inputType);
}

internal interface IRefreshable
{
	void Refresh();
}

internal interface IPowertrainEditorHost : NoiseVibrationHarshness.Views.PowertrainEditor.IPowertrainEditor, Velbebex.Automotive.OBD.IVciStateMachineStateListener
{
	bool IsEditable { get; }
}
