/*
 * Wraps one channel of samples of type T together with the metadata needed to describe it. The
 * constructor maps T to an ODS data type and a type-spec data type, and it rejects any T that has
 * no mapping. Callers read the metadata properties and call WriteToStream. That method passes each
 * value to the supplied writer delegate one at a time, so nothing is buffered. The sequence is
 * enumerated again by DataItemCount and by every WriteToStream call, so a lazy source must yield
 * the same values each time.
 */
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RepeatingValues;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace AtfxTools
{
    /// <summary>
    /// Component data is conveyed to the writer as an ienumerable, which is read one at a time when writing to a stream.
    /// </summary>
    public class ComponentData<T> : IComponentData
    {
        private readonly double timeOffset;
        private readonly double timeIncrement;
        /// <summary>
        /// Encodes one value to the writer; WriteToStream calls it once per element.
        /// </summary>
        private readonly Action<BinaryWriter, T> valueWriter;
        private readonly IEnumerable<T> values;
        private readonly string componentName;
        private readonly int bytesPerValue;
        private readonly string unitsSymbol;
        /// <summary>
        /// Null when the channel has no OBD-II PID; GetUnitsDescription then substitutes 0.
        /// </summary>
        private readonly int? obdiiPidId;
        private readonly string pidDescription;
        private readonly string pidFormula;
        private readonly OdsDataType odsDataType;
        private readonly TypeSpecDataType typeSpecDataType;
        private readonly bool isTimeData;

        /// <summary>
        /// A null sequence becomes empty and null units become an empty string. An unsupported T
        /// fails here with AtfxWriterException rather than later at write time.
        /// </summary>
        internal ComponentData(
            string columnName,
            int bytesPerValue,
            IEnumerable<T> enumerable,
            Action<BinaryWriter, T> writeAction,
            int? obdiiPidId,
            string pidDesc,
            string pidFormula,
            string units,
            bool isTimeData,
            double minTime,
            double maxTime
        )
        {
            componentName = columnName;
            this.bytesPerValue = bytesPerValue;
            unitsSymbol = units ?? string.Empty;
            timeOffset = minTime;
            timeIncrement = maxTime;
            values = enumerable ?? Array.Empty<T>();

            var odsDataType = AtfxTypeConversion.ConvertDotNetNumberTypeToOdsType(typeof(T));
            var typeSpecType = AtfxTypeConversion.ConvertDotNetNumberTypeToTypeSpecDataType(typeof(T));

            // Both lookups must succeed; if either returns null, construction throws.
            if(odsDataType.HasValue && typeSpecType.HasValue)
            {
                this.odsDataType = odsDataType.Value;
                typeSpecDataType = typeSpecType.Value;
                valueWriter = writeAction;
                this.obdiiPidId = obdiiPidId;
                pidDescription = pidDesc;
                this.pidFormula = pidFormula;
                this.isTimeData = isTimeData;
            }
            else
                throw new AtfxWriterException("ComponentData could not be constructed for this data type");
        }

        public string Name => componentName;
        /// <summary>
        /// A RepeatingValuesEnumerable reports its count directly. Any other sequence goes through
        /// Enumerable.Count, which is constant-time for a List or array but runs a generator to its
        /// end.
        /// </summary>
        public int DataItemCount =>
            // optimized to avoid enumerating repeating data
            values is RepeatingValuesEnumerable<T> rve
                ? rve.Count
                : values.Count();
        /// <summary>
        /// Only time channels produce text. The two stored doubles are cast to decimal and printed
        /// with the invariant culture, space-separated, so 0.0 and 0.001 give "0 0.001" on any
        /// locale. A NaN, infinite or out-of-range double makes the decimal cast throw
        /// OverflowException.
        /// </summary>
        public string TimeString =>
            IsTimeData
            ? $"{((decimal)timeOffset).ToString(CultureInfo.InvariantCulture)} {((decimal)timeIncrement).ToString(CultureInfo.InvariantCulture)}"
            : string.Empty;
        public int BytesPerValue => bytesPerValue;
        public string UnitsSymbol => unitsSymbol;
        public int? ObdiiPidId => obdiiPidId;
        public string PidDescription => pidDescription;
        public string PidFormula => pidFormula;
        public OdsDataType OdsDataType => odsDataType;
        public TypeSpecDataType TypeSpecDataType => typeSpecDataType;

        public bool IsTimeData => isTimeData;

        /// <summary>
        /// Combines units short name, unit type, and OBDII PID
        /// </summary>
        public UnitsDescription GetUnitsDescription(UnitType unitType) =>
            new UnitsDescription(
                unitType: unitType,
                unitsSymbol: UnitsSymbol,
                obdiiPid: ObdiiPidId ?? 0 // 0 is used in the units element when the unit type isn't obd
            );

        /// <summary>
        /// Disposing the writer flushes it but leaves the caller's stream open for what follows,
        /// because leaveOpen is true. Values are written in enumeration order, and each takes as
        /// many bytes as valueWriter emits. The UTF-8 encoding matters only if the delegate writes
        /// strings.
        /// </summary>
        public void WriteToStream(Stream stream)
        {
            using var writer = new BinaryWriter(stream, Encoding.UTF8, true);
            foreach (var data in values)
                valueWriter(writer, data);
        }
    }
}
