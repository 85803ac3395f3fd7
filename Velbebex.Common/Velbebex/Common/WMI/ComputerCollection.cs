/*
 * Runs one WMI query and copies each returned Win32_ComputerSystem row into a Computer object,
 * collecting them in a list that GetAll builds fresh on every call.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Velbebex.Common.WMI
{
    /// <summary>
    /// The computer system entries WMI reports (Win32_ComputerSystem); empty where the platform
    /// has no WMI.
    /// </summary>
    public class ComputerCollection : List<ComputerCollection.Computer>
    {
        public class Computer
        {
            public string Manufacturer { get; set; }
            public string Model { get; set; }
            /// <summary>
            /// In bytes, as WMI reports it; 0 when the value is missing.
            /// </summary>
            public ulong TotalPhysicalMemory { get; set; }
        }

        public static ComputerCollection GetAll()
        {
            var result = new ComputerCollection();
            foreach (var item in WmiQuery.Select("SELECT Manufacturer, Model, TotalPhysicalMemory FROM Win32_ComputerSystem"))
            {
                result.Add(new Computer
                {
                    Manufacturer = Convert.ToString(item["Manufacturer"]),
                    Model = Convert.ToString(item["Model"]),
                    TotalPhysicalMemory = Convert.ToUInt64(item["TotalPhysicalMemory"] ?? 0UL),
                });
            }
            return result;
        }
    }
}
