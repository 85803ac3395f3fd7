/*
 * Declares the three NVH tabs, an event contract for requests to move between them, and two
 * numbering directions.
 */
using System;

namespace NoiseVibrationHarshness.Gui
{
	public interface IMoveToTabNotifier
	{
		event Action<NVHTab> MoveToTab;
		void InvokeMoveToTabEvent(NVHTab tab);
	}

	public enum NVHTab
	{
		Setup,
		VehicleInfo,
		RecordAnalyse,
	}

	public enum NumberingDirection
	{
		Down,
		Right,
	}
}
