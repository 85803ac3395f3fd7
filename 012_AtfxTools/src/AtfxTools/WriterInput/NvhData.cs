/*
 * Carries the writer's input. NvhData gathers customer, vehicle, scope, test notes, tach input
 * type, scan-tool name, six unit settings and the list of recorded data sets. Each RecordedDataSet
 * pairs a list of component channels with quantity, unit type, sensor and placement metadata. Both
 * constructors store arguments without checks, so nulls and caller-owned lists pass straight
 * through. Later edits to those lists show up through the properties. GetDistinctUnitsDescriptions
 * asks each channel for a units description under the set's unit type and removes duplicates using
 * UnitsDescription equality.
 */
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using System.Collections.Generic;
using System.Linq;

namespace AtfxTools.WriterInput
{
    public class NvhData
    {
        private readonly CustomerDetails _customerDetails;
        private readonly Vehicle _vehicleDetails;
        private readonly string _scope;
        private readonly TachInputType _tachInputType;
        private readonly string _obdScanTool;
        private readonly UnitInfo _speedUnitInfo;
        private readonly UnitInfo _soundPressureUnitInfo;
        private readonly UnitInfo _accelerationUnitInfo;
        private readonly UnitInfo _rpmUnitInfo;
        private readonly UnitInfo _timeUnitInfo;
        private readonly UnitInfo _gearUnitInfo;
        private readonly string _testNotes;
        /// <summary>
        /// The same List instance the caller passed; it is not copied.
        /// </summary>
        private readonly List<RecordedDataSet> _recordedDataSets;

        public NvhData(
            CustomerDetails customerDetails,
            string testNotes,
            Vehicle vehicle,
            string scope,
            List<RecordedDataSet> recordedDataSets,
            TachInputType tachInputType,
            string obdiiScanTool,
            UnitInfo speedUnitInfo,
            UnitInfo soundPressureUnitInfo,
            UnitInfo accelerationUnitInfo,
            UnitInfo rpmUnitInfo,
            UnitInfo timeUnitInfo,
            UnitInfo gearUnitInfo)
        {
            _customerDetails = customerDetails;
            _testNotes = testNotes;
            _vehicleDetails = vehicle;
            _scope = scope;
            _recordedDataSets = recordedDataSets;
            _tachInputType = tachInputType;
            _obdScanTool = obdiiScanTool;
            _speedUnitInfo = speedUnitInfo;
            _soundPressureUnitInfo = soundPressureUnitInfo;
            _accelerationUnitInfo = accelerationUnitInfo;
            _rpmUnitInfo = rpmUnitInfo;
            _timeUnitInfo = timeUnitInfo;
            _gearUnitInfo = gearUnitInfo;
        }

        public CustomerDetails CustomerDetails => _customerDetails;
        public Vehicle Vehicle => _vehicleDetails;
        public string Scope => _scope;
        public List<RecordedDataSet> RecordedDataSets => _recordedDataSets;
        public TachInputType TachInputType => _tachInputType;
        public string ObdiiScanTool => _obdScanTool;

        public UnitInfo SpeedUnitInfo => _speedUnitInfo;
        public UnitInfo SoundPressureUnitInfo => _soundPressureUnitInfo;
        public UnitInfo AccelerationUnitInfo => _accelerationUnitInfo;
        public UnitInfo RpmUnitInfo => _rpmUnitInfo;
        public UnitInfo TimeUnitInfo => _timeUnitInfo;
        public UnitInfo GearUnitInfo => _gearUnitInfo;
        public string TestNotes => _testNotes;
    }

    public class RecordedDataSet
    {
        private readonly string _quantityName;
        private readonly string _quantityDesc;
        private readonly UnitType _unitType;
        private readonly string _nvhBoxName;
        private readonly string _interfaceName;
        private readonly string _sensorName;
        private readonly string _nvhNotes;
        private readonly string _nvhLocation;
        private readonly Orientation? _orientation;
        /// <summary>
        /// Enum form of the constructor's bool: true gives Independent, false gives Dependent.
        /// </summary>
        private readonly IndependentFlag _independentFlag;
        private readonly List<IComponentData> _componentData;
        /// <summary>
        /// Assigned only by the constructor through the private setter; defaults to YAxis.
        /// </summary>
        private AxisType _axisType;

        public RecordedDataSet(
            List<IComponentData> componentData,
            string quantityName,
            string quantityDescription,
            UnitType unitType,
            string nvhBoxName = null,
            string interfaceName = null,
            string sensorName = null,
            string nvhNotes = null,
            string nvhLocation = null,
            Orientation? orientation = null,
            bool independentFlag = false,
            AxisType axisType = AxisType.YAxis
            )
        {
            _componentData = componentData;
            _quantityName = quantityName;
            _quantityDesc = quantityDescription;
            _unitType = unitType;
            _nvhBoxName = nvhBoxName;
            _interfaceName = interfaceName;
            _sensorName = sensorName;
            _nvhNotes = nvhNotes;
            _nvhLocation = nvhLocation;
            _orientation = orientation;
            AxisType = axisType;
            _independentFlag = independentFlag ? IndependentFlag.Independent : IndependentFlag.Dependent;
        }

        public List<IComponentData> ComponentData => _componentData;
        
        public string QuantityName => _quantityName;
        public string QuantityDescription => _quantityDesc;
        public UnitType UnitType => _unitType;
        public string NvhBoxName => _nvhBoxName;
        public string InterfaceName => _interfaceName;
        public string SensorName => _sensorName;
        public string NvhNotes => _nvhNotes;
        public string NvhLocation => _nvhLocation;
        public Orientation? Orientation => _orientation;
        public IndependentFlag IndependentFlag => _independentFlag;


        public AxisType AxisType
        {
            get => _axisType;
            private set => _axisType = value;
        }

        /// <summary>
        /// Every channel's description shares the set's UnitType, and equality ignores the symbol,
        /// so duplicates collapse by PID alone. In a non-ObdiiPid set all PIDs are zeroed, so at
        /// most one description results, even when channels use different symbols. In an ObdiiPid
        /// set, channels with PIDs 12, 12 and 13 give two descriptions. A null ComponentData list
        /// makes Select throw ArgumentNullException.
        /// </summary>
        public UnitsDescription[] GetDistinctUnitsDescriptions() =>
            ComponentData.Select(a => a.GetUnitsDescription(UnitType)).Distinct().ToArray();
    }
}
