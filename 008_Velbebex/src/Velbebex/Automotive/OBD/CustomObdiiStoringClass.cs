/*
 * Holds two lists of OBD-II commands: the active capturing list, which is polled, and a PID
 * library that the user can pick commands from. The constructor seeds the capturing list with RPM
 * and vehicle speed, copies it into the library, and then adds thirteen formula-based custom PIDs
 * to the library. LoadXml and SaveXml persist only custom entries to the application settings and
 * rebuild the standard entries on load. Each list has its own lock object, and its getters and
 * setters exchange deep copies so callers never hold a reference to the stored list.
 */
using System;
using System.Xml;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;
using System.Linq;
using Velbebex.Common;
using Velbebex.Automotive.OBD.Commands;

using Velbebex.Automotive.Properties;

namespace Velbebex.Automotive.OBD
{
	public class CustomObdiiStoringClass
	{
		#region Construction

		public CustomObdiiStoringClass()
		{
			// This runs first so the library copy made on the next line also contains RPM and
			// vehicle speed.
			AddStandardPidsToCapturingList();

			_pidLibrary = _activeCommandList.DeepCopy();

			//              0x04   1-byte A*100/255                  %
			var engineLoad = new ObdiiCustom(0x04, "A*100/255", Resources.CalculatedEngineLoadValue, "%");

			//              0x05   1-byte, Temp = A - 40             °C                          
			// ReSharper disable once IdentifierTypo
			var coolantTemperature = new ObdiiCustom(0x05, "A-40", Resources.EngineCoolantTemperature, "°C");

			//              0x0F   1-byte A - 40                     deg C                       
			// ReSharper disable once IdentifierTypo
			var intakeAirTemp = new ObdiiCustom(0x0F, "A-40", Resources.IntakeAirTemperature, "°C");

			//              0x0B   1-byte A                          kPa (absolute)              
			var intakeAirPressure = new ObdiiCustom(0x0B, "A", Resources.IntakeManifoldAbsolutePressure, "kPa");

			//              0x10   2-bytes ((A*256)+B) / 100         grams/sec                   
			var mafAirFlowRate = new ObdiiCustom(0x10, "((A*256)+B) / 100", Resources.MafAirFlowRate, "grams/sec");

			//              0x2C   1-byte A*100/255                  %
			var egrCommanded = new ObdiiCustom(0x2C, "A*100/255", Resources.CommandedEgr, "%");

			//              0x2D   1-byte A*100/128  - 100           %
			var egrError = new ObdiiCustom(0x2D, "(A-128) * 100/128", Resources.EgrError, "%");

			//              0x2F   1-byte A*100/255                  %
			var fuelLevel = new ObdiiCustom(0x2F, "A*100/255", Resources.FuelLevelInput, "%");
			  
			//              0x32   2-bytes ((Signed A ) *256+B)/4    Pa                   
			var evapPressure = new ObdiiCustom(0x32, "((Signed(A)*256)+B)/4", Resources.EvapSystemVaporPressure, "Pa");

			//              0x33   1-byte A                          kPa (absolute)              
			var barometricPressure = new ObdiiCustom(0x33, "A", Resources.BarometricPressureAbsolute, "kPa");

			//              0x46   1-byte A-40 (1 C)                 C                           
			// ReSharper disable once IdentifierTypo
			var ambientAirTemp = new ObdiiCustom(0x46, "A-40", Resources.AmbientAirTemperature, "°C");

			//              0x49   1-byte A*100/255                  %                   
			var pedalD = new ObdiiCustom(0x49, "A*100/255", Resources.AcceleratorPedalPositionD, "%");

			//              0x59   2-bytes ((A*256)+B)*10            kPa (absolute)              
			var fuelRailPressureAbsolute = new ObdiiCustom(0x59, "((A*256)+B)*10", Resources.FuelRailPressureAbsolute, "KPa");

			// The library holds the two standard PIDs plus these thirteen custom PIDs. In each
			// formula, A and B are the response data bytes. For example, MAF bytes A=0x01 and
			// B=0xF4 give ((1*256)+244)/100 = 5 grams/sec.
			_pidLibrary.Add(engineLoad);
			_pidLibrary.Add(coolantTemperature);
			_pidLibrary.Add(intakeAirTemp);
			_pidLibrary.Add(intakeAirPressure);
			_pidLibrary.Add(mafAirFlowRate);
			_pidLibrary.Add(egrCommanded);
			_pidLibrary.Add(egrError);
			_pidLibrary.Add(fuelLevel);
			_pidLibrary.Add(evapPressure);
			_pidLibrary.Add(barometricPressure);
			_pidLibrary.Add(ambientAirTemp);
			_pidLibrary.Add(pedalD);
			_pidLibrary.Add(fuelRailPressureAbsolute);
		}

		#endregion

		#region Public events

		/// <summary>
		/// Raised after the capturing list is loaded from Xml and after ResetVisibility, so
		/// listeners can refresh their views.
		/// </summary>
		public event Action CapturingListUpdated;

		#endregion

		#region Public methods

		public void LoadXml(XmlNode node, bool isLoadFromPdDataFile)
		{
			var PidCapturingListNode = node.SelectSingleNode("PidCapturingList");

			// Nothing is loaded when reading a PD data file or when the node is absent, and both
			// lists then keep their current contents.
			if (PidCapturingListNode != null && !isLoadFromPdDataFile)
			{
				_activeCommandList.LoadXml(PidCapturingListNode, ObdiiPropertySet.ApplicationSettings);
				CapturingListUpdated?.Invoke();
				// The saved capturing list holds only custom PIDs, so RPM and speed are added back
				// here.
				AddStandardPidsToCapturingList();

				var pidLibraryList = node.SelectSingleNode("PidLibraryList");

				if (pidLibraryList != null)
				{
					lock (_pidLibraryLock)
					{
						_pidLibrary.LoadXml(pidLibraryList, ObdiiPropertySet.ApplicationSettings);
					}
				}

				lock (_pidLibraryLock)
				{
					// The saved library excludes custom PIDs that were in the capturing list, so
					// copies of the active list are added back. The library then again offers
					// every command that is being captured.
					_pidLibrary.AddRange(_activeCommandList.DeepCopy());
				}
			}
		}

		public void SaveXml(XmlWriter writer, bool isSavingToPdDataFile)
		{
			if (isSavingToPdDataFile) return;

			// Saving to application settings. Always version 4 so, we don't want to save the two standard PIDs.ObdiiVehicleSpeed and ObdiiRpm.

			var libraryList = _pidLibrary.DeepCopy();
			// This removes every non-custom entry and every custom entry that is still in the
			// capturing list. For library [RPM, Speed, EGR, Fuel] with active list [RPM, Speed,
			// Fuel], only EGR is written.
			libraryList.RemoveAll(IsCustomPidStillChecked);
			libraryList.SaveAsXml(writer, "PidLibraryList", ObdiiPropertySet.ApplicationSettings);

			var capturingList = _activeCommandList.DeepCopy();
			// Only custom commands are written, which matches the rebuild that LoadXml performs
			// with AddStandardPidsToCapturingList.
			capturingList.RemoveAll(a => !(a is ObdiiCustom));
			capturingList.SaveAsXml(writer, "PidCapturingList", ObdiiPropertySet.ApplicationSettings);
		}

		public void ResetVisibility()
		{
			// Non-custom commands become null under the "as" cast and are filtered out, so only
			// custom commands are made visible.
			var customCommands = _activeCommandList.Select(a => a as ObdiiCustom).Where(b => b != null);

			foreach (var command in customCommands)
			{
				command.VisibleInTimeDomainGraph =
					true;
			}

			CapturingListUpdated?.Invoke();
		}

		public ObdiiCommandList GetActiveCommandList()
		{
			ObdiiCommandList commandList;

			lock (_activeCommandListLock)
			{
				commandList = _activeCommandList.DeepCopy();
			}

			return commandList;
		}

		/// <summary>
		/// Returns true only when the active list was replaced.
		/// </summary>
		public bool SetActiveCommandList(ObdiiCommandList newCommandList)
		{
			// Make a deep copy of the newCommandList in order to avoid any future "mischief"; see, we own the deep copy now...

			ObdiiCommandList sameCommandsAsPidLibraryList = newCommandList.DeepCopy();

			// The active list is only replaced when the new list differs from it (compared in ascending order of Pid).
			var newListIsSameAsActiveList = sameCommandsAsPidLibraryList.Cast<ObdiiBase<double>>().OrderBy(a => a.Pid)
				.SequenceEqual(_activeCommandList.Cast<ObdiiBase<double>>().OrderBy(a => a.Pid));

			// Both lists are sorted by Pid before comparison, so the same commands in a different
			// order count as unchanged and leave the active list alone.
			if (newListIsSameAsActiveList) return false;

			// A replacement list starts with zeroed failed-response counts.
			sameCommandsAsPidLibraryList.SetFailedResponsesPropertyToZeroForAllCommandObjects();

			lock (_activeCommandListLock)
			{
				_activeCommandList = sameCommandsAsPidLibraryList;
			}

			return true;
		}

		public ObdiiCommandList GetPidLibrary()
		{
			ObdiiCommandList pidLibrary;

			lock (_pidLibraryLock)
			{
				pidLibrary = _pidLibrary.DeepCopy();
			}

			return pidLibrary;
		}

		public void SetPidLibrary(ObdiiCommandList value)
		{
			ObdiiCommandList newPidLibrary = value.DeepCopy();

			lock (_pidLibraryLock)
			{
				_pidLibrary = newPidLibrary;
			}
		}

		public void SetRoadSpeedUnitsForAllCommandObjects(UnitBase newRoadSpeedUnits)
		{
			lock (_activeCommandListLock)
			{
				_activeCommandList.SetRoadSpeedUnitsForAllCommandObjects(newRoadSpeedUnits);
			}
		}

		public void SetRoadSpeedUnitsForAllLibraryObjects(UnitBase unitBase)
		{
			lock (_activeCommandListLock)
			{
				_pidLibrary.SetRoadSpeedUnitsForAllCommandObjects(unitBase);
			}
		}

		public void SetPidVisibility(ObdiiCustom pid)
		{
			// Where graph is ObdiiCustom, need to update the Active ObdiiCommandList 

			lock (_activeCommandListLock)
			{
				// Does nothing when no element equals pid. It also does nothing when the match is
				// not an ObdiiCustom, so standard commands are never replaced.
				var index = _activeCommandList.FindIndex(a => a.Equals(pid));

				if (index >= 0)
				{
					if (_activeCommandList[index] is ObdiiCustom) _activeCommandList[index] = pid;
				}
			}
		}

		#endregion

		#region Private methods

		private void AddStandardPidsToCapturingList()
		{
			//Add Vehicle speed and RPM onto the capturing list

			var obdiiRpm = new ObdiiRpm();
			// Speed starts in km/h. SetRoadSpeedUnitsForAllCommandObjects changes it later.
			var obdiiVehicleSpeed = new ObdiiVehicleSpeed(RoadSpeedUnits.Kph);

			_activeCommandList.AddRange(new IObdiiPidLowerRequest[] {obdiiRpm, obdiiVehicleSpeed});
		}

		/// <summary>
		/// True for any non-custom command, and true for a custom command that appears in the
		/// active list. SaveXml removes the entries for which this returns true.
		/// </summary>
		private bool IsCustomPidStillChecked(IObdiiPidLowerRequest a) =>
			!(a is ObdiiCustom) || _activeCommandList.Any(command => command.Equals(a));

		#endregion

		#region Private fields

		private readonly object _activeCommandListLock = new object();
		private readonly object _pidLibraryLock = new object();
		/// <summary>
		/// Declared volatile because the getters and setters swap this reference under
		/// _activeCommandListLock.
		/// </summary>
		private volatile ObdiiCommandList _activeCommandList = new ObdiiCommandList();
		private ObdiiCommandList _pidLibrary;

		#endregion
	}
}
