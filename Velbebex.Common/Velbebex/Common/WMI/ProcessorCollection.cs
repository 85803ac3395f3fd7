/*
 * Queries WMI for processors and maps every returned row to a Processor, one entry per processor
 * the query reports, in a new list on each GetAll call.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.Common.WMI
{
    /// <summary>
    /// The processors WMI reports (Win32_Processor); empty where the platform has no WMI.
    /// </summary>
    public class ProcessorCollection : List<ProcessorCollection.Processor>
    {
        public class Processor
        {
            public string DeviceID { get; set; }
            public string Name { get; set; }
            public ushort Architecture { get; set; }
            public ushort AddressWidth { get; set; }
        }

        public static ProcessorCollection GetAll()
        {
            var result = new ProcessorCollection();
            foreach (var item in WmiQuery.Select("SELECT DeviceID, Name, Architecture, AddressWidth FROM Win32_Processor"))
            {
                result.Add(new Processor
                {
                    DeviceID = Convert.ToString(item["DeviceID"]),
                    Name = Convert.ToString(item["Name"]),
                    Architecture = Convert.ToUInt16(item["Architecture"] ?? (ushort)0),
                    AddressWidth = Convert.ToUInt16(item["AddressWidth"] ?? (ushort)0),
                });
            }
            return result;
        }
    }
}
