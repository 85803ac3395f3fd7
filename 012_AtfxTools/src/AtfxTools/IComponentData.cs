using AtfxTools.AtfxEnums;
using System;
using System.Linq;
using System.IO;
using AtfxTools.WriterInput;

namespace AtfxTools
{
    /// <summary>
    /// Variable length data that is stream-written to Processed MDF file
    /// </summary>
    public interface IComponentData
    {
        /// <summary>
        /// Name identifies the data component; the other members describe how its values are typed,
        /// counted and written.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// data type for ODS (i.e. from standard, DT_STRING, DT_DOUBLE, etc.)
        /// </summary>
        OdsDataType OdsDataType { get; }

        /// <summary>
        /// Type of incoming data
        /// </summary>
        TypeSpecDataType TypeSpecDataType { get; }

        /// <summary>
        /// Length in bytes of each value in the byte array
        /// </summary>
        int BytesPerValue { get; }

        /// <summary>
        /// For OBD-II recordings, this is the PID number.
        /// </summary>
        int? ObdiiPidId { get; }

        /// <summary>
        /// For OBD-II recordings, this is the PID description.
        /// </summary>
        string PidDescription { get; }

        /// <summary>
        /// For OBD-II recordings, this is the PID formula.
        /// </summary>
        string PidFormula { get; }

        /// <summary>
        /// Text representation of a DateTime object (UTC time zone), in ISO 8601 format.
        /// </summary>
        string TimeString { get; }

        /// <summary>
        /// true if this data represents time data (the TimeString member will have a value)
        /// </summary>
        bool IsTimeData { get; }

        /// <summary>
        /// Number of data items, per component
        /// </summary>
        /// <remarks>
        /// GPS time, GPS Speed, engine speed all have 1 data item.
        /// Acceleration sensor data will have 3 (x, y, z values).
        /// </remarks>
        int DataItemCount { get; }

        /// <summary>
        /// Enum strings (i.e "s" or "ft/s") (short name string)
        /// </summary>
        string UnitsSymbol { get; }

        /// <summary>
        /// Stream the value array to the specified MDF stream
        /// </summary>
        /// <param name="stream">Target stream</param>
        void WriteToStream(Stream stream);

        /// <summary>
        /// Get unit description for specified unit type
        /// </summary>
        /// <returns>Unit description structure</returns>
        UnitsDescription GetUnitsDescription(UnitType unitType);
    }
}
