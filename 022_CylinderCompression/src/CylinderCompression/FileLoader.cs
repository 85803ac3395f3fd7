/*
 * Reads and writes compression test files in one binary layout. A file may start with a wrapper
 * heading, followed by the "CompressionTest" tag, a major and minor version, engine settings,
 * capture time, two signals and an engine selection number. Load accepts only major version 1 and
 * uses the minor version to decide which fields exist, filling in defaults for fields that older
 * files lack. Save always writes version 1.5, so files it produces go through every version 5
 * branch on load. The reader must be positioned at the start of the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Velbebex.Automotive;
using BrivaVik.Signals;
using CylinderCompression.Analyser;

namespace CylinderCompression
{
    public static class FileLoader
    {
        private const string HeaderString = "CompressionTest";

        public static CompressionTestArguments Load(BinaryReader br, IEnumerable<PreDefinedEngine> engines, bool pressureSensorCylinderSelectable)
        {
            string preHeading = br.ReadString();
            // Any heading starting with "MelnoZa" is a wrapper, and the real tag is read after it.
            // Only "MelnoZaFile" also has a body to skip: two integers and a count of string
            // pairs.
            if(preHeading.StartsWith("MelnoZa"))
            {
                if(preHeading == "MelnoZaFile")
                {
                    br.ReadInt32();
                    br.ReadInt32();
                    var dataCount = br.ReadInt32();
                    for(int i = 0; i < dataCount; i++)
                    {
                        br.ReadString();
                        br.ReadString();
                    }
                }

                preHeading = br.ReadString();
            }

            if(preHeading != HeaderString)
                throw new Exception(string.Format("{0} {1} {2}", CylinderCompression.Properties.Resources.MessagePartCouldNotLoad, HeaderString, CylinderCompression.Properties.Resources.MessagePartFromStream));

            int major  = br.ReadInt32();
            int minor = br.ReadInt32();

            CompressionTestArguments cca;
            // The minor version is passed on as the version that decides which fields
            // FromOldStream reads.
            if(major == 1)
                cca = FromOldStream(br, minor, engines, pressureSensorCylinderSelectable);
            else
                throw new Exception( string.Format("{0} {1}.{2} {3}", 
                    CylinderCompression.Properties.Resources.MessagePartFileVersion, major, minor, CylinderCompression.Properties.Resources.MessagePartIsNotSupported ) );

            return cca;
        }

        public static void Save(BinaryWriter bw, CompressionTestArguments arguments)
        {
            FileSaver(bw, arguments);
        }

        /// <summary>
        /// Reads fields in exactly the order FileSaver writes them. Each version check must match
        /// what was written, because one missing or extra read shifts every later field.
        /// </summary>
        private static CompressionTestArguments FromOldStream(BinaryReader br, int version, IEnumerable<PreDefinedEngine> engines, bool pressureSensorCylinderSelectable)
        {
            CompressionTestArguments cca = new CompressionTestArguments();
            br.ReadDouble();                        // skip defined operating voltage
            cca.CylinderCount = br.ReadInt32();     // cyl count
            br.ReadInt32();                         //  ospin
            if (version < 2)
                br.ReadBoolean();                   // unused deceleration
            br.ReadBoolean();                       //  uses dcells
            if (version >= 3)
            {
                cca.UsePressureSensor = br.ReadBoolean();
                cca.CompensateForSensor = br.ReadBoolean();
                cca.CylinderDisplacement = br.ReadDouble();
                cca.CompressionRatio = br.ReadDouble();
                cca.SensorVolume = br.ReadDouble();

                if (version >= 4)
                {
                    cca.FiringOrder = FiringOrder.Load(br);
                    cca.SensorCylinder = br.ReadInt32();
                    // A file that names a nonzero sensor cylinder is rejected when this edition
                    // cannot select one. The message includes the application's product name.
                    if (!pressureSensorCylinderSelectable && cca.SensorCylinder > 0)
                    {
                        throw new Exception(string.Format(Properties.Resources.FileNotSupportedByEdition, System.Windows.Forms.Application.ProductName));
                    }
                }
                else
                {
                    cca.FiringOrder = new FiringOrder(cca.CylinderCount);
                    cca.SensorCylinder = 0;
                }
            }
            else
            {
                // Files older than 1.3 have none of these fields, so fixed defaults are used. For
                // example, the firing order is built from the cylinder count alone.
                cca.UsePressureSensor = false;
                cca.CompensateForSensor = false;
                cca.CylinderDisplacement = 0.5;
                cca.CompressionRatio = 10;
                cca.SensorVolume = 0.005;
                cca.FiringOrder = new FiringOrder(cca.CylinderCount);
                cca.SensorCylinder = 0;
            }

            if (cca.FiringOrder.ToArray().Length != cca.CylinderCount)
                cca.CylinderCount = cca.CylinderCount; // force update

            if (version < 2)
                br.ReadString();                    // path
            // Version 0 files have no capture time, so TimeOfCapture keeps its default value.
            if (version >= 1)
            {
                br.ReadBoolean();
                cca.TimeOfCapture = DateTime.FromBinary(br.ReadInt64());
            }

            // FileSaver writes an empty SignalS(0) in place of a missing channel, so zero-length
            // data is turned back into null here. A null channel therefore saves and reloads as
            // null.
            cca.ChannelA = (SignalS)Signal.LoadOne(br);
            if (cca.ChannelA.Data == null || cca.ChannelA.Data.Length == 0)
                cca.ChannelA = null;

            if (version >= 2)
            {
                cca.ChannelB = (SignalS)Signal.LoadOne(br);
                if (cca.ChannelB.Data == null || cca.ChannelB.Data.Length == 0)
                    cca.ChannelB = null;
            }
            else
            {
                cca.ChannelB = null;
            }

            // When an engine in the list has the stored number, its settings replace the ones read
            // from the file and IsOem is set. If several engines share that number, the first one
            // wins. With no match, or no engine list, the file's own values stay in place.
            if (version >= 5)
            {
                cca.OemSelectionNumber = br.ReadInt32();
                if (engines != null)
                {
                    var def = System.Linq.Enumerable.FirstOrDefault(engines, p => p.Number == cca.OemSelectionNumber);
                    if (def != null)
                    {
                        // field to determine if def from OEM or not
                        cca.IsOem = true;
                        // set the test args according to OEM choice
                        cca.CylinderCount = def.CylinderCount;
                        cca.FiringOrder = def.FireOrder;
                        cca.CompressionRatio = def.CompressionRatio;
                        cca.CylinderDisplacement = def.Displacement;
                        cca.SensorVolume = def.SensorVolume;
                        cca.FudgeFactor = def.FudgeFactor;
                    }
                }
            }

            return cca;
        }

        /// <summary>
        /// Writes the version 1.5 layout. Any field added or moved here needs the same change in
        /// FromOldStream, behind a new minor version.
        /// </summary>
        private static void FileSaver(BinaryWriter bw, CompressionTestArguments cca)
        {
            bw.Write(HeaderString);
            bw.Write(1);                                // major version
            bw.Write(5);                                // minor version
            // Load reads this value and discards it.
            bw.Write((double)6);                        // OPS
            bw.Write(cca.CylinderCount);
            bw.Write(0);                                // unused
            bw.Write(true);                             // unused
            bw.Write(cca.UsePressureSensor);            // new to ver 1.3
            bw.Write(cca.CompensateForSensor);          // new to ver 1.3
            bw.Write(cca.CylinderDisplacement);         // new to ver 1.3
            bw.Write(cca.CompressionRatio);             // new to ver 1.3
            bw.Write(cca.SensorVolume);                 // new to ver 1.3
            cca.FiringOrder.Save(bw);                   // new to ver 1.4
            bw.Write(cca.SensorCylinder);               // new to ver 1.4
            //--------------------------
            bw.Write(true);                             // unused
            bw.Write(cca.TimeOfCapture.ToBinary());     // version 1
            //--------------------------
            if (cca.ChannelA != null)
                cca.ChannelA.Save(bw);
            else
                new SignalS(0).Save(bw);
            if (cca.ChannelB != null)
                cca.ChannelB.Save(bw);
            else
                new SignalS(0).Save(bw);

            // Non-OEM files store 0. On load, 0 only selects an engine if some engine's Number is
            // 0.
            bw.Write(cca.IsOem ? cca.OemSelectionNumber : 0);
        }
    }
}
