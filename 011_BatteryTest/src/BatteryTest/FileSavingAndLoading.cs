using System;
using System.IO;
using System.Text;
using BatteryTest.Batteries;
using BatteryTest.Analyser;
using BatteryTest.Properties;
using BrivaVik.Signals;

namespace BatteryTest
{
    /// <summary>
    /// Reads and writes battery test files; Save and LoadVer1 must keep the same field order.
    /// </summary>
    public static class FileSavingAndLoading
    {
        /// <summary>
        /// The expected file type ID of a savefile
        /// </summary>
        private const string ExpectedFileTypeId = @"StartTest";

        /// <summary>
        /// Loads a posible previous version of battery test args and return it.
        /// </summary>
        /// <param name="reader">The reader from where to load the test.</param>
        /// <returns>The test rerstored from the stream</returns>
        public static BatteryTestArgs Load(BinaryReader reader)
        {
            // Check header
            string typeID = reader.ReadString();
            // A host file header is skipped: for "MelnoZaFile", channel and axis counts and a list
            // of string pairs are read and discarded before the plug-in type ID.
            if (typeID.StartsWith(@"MelnoZa"))
            {
                if (typeID == @"MelnoZaFile")
                {
                    int numGenericChannels = reader.ReadInt32();
                    int numGenericAxes = reader.ReadInt32();

                    int numGenericProperties = reader.ReadInt32();
                    for (int i = 0; i < numGenericProperties; i++)
                    {
                        reader.ReadString();
                        reader.ReadString();
                    }
                }
                // Skip the melnoza header to get to the program specific information.
                typeID = reader.ReadString();
            }

            // Common file type ID, for all StartTest versions
            if (typeID != ExpectedFileTypeId)
            {
                throw new Exception(string.Format(MelnoZa.Common.Properties.Resources.CouldNotLoadFromStream, ExpectedFileTypeId));
            }



            // File Schema Version
            int version = reader.ReadInt32();
            // Despite its name, this field is a sub-version from 1 to 4 inside version 1; LoadVer1
            // reads more fields the higher it is.
            int base64Length = reader.ReadInt32();


            // Special treatment according to the version of the data source
            // This is where the version numbers will become important,
            // allowing us to keep compatibility with older versions of the program
            BatteryTestArgs newData;
            switch (version)
            {
                case 1:
                    newData = LoadVer1(reader, base64Length);
                    break;
                default:
                    throw new Exception(string.Format(Resources.MessageFileVersionNotSupported, version, base64Length));
            }

            return newData;
        }

        public static void Save(BinaryWriter bw, BatteryTestArgs batteryTestArgs)
        {
            Save(bw, batteryTestArgs, true);
        }
        /// <summary>
        /// Writes with saveAllSettings false and leaves the memory stream open so ToArray can read
        /// it after the writer is disposed.
        /// </summary>
        public static byte[] GetBatteryDataToUpload(BatteryTestArgs analyzerArgs)
        {
            byte[] dataToUpload;

            using (MemoryStream dataMemoryStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(dataMemoryStream, new System.Text.UTF8Encoding(false, true), true))
                {
                    Save(writer, analyzerArgs, false);
                }

                dataToUpload = dataMemoryStream.ToArray();
            }

            return dataToUpload;
        }
        private static BatteryTestArgs LoadVer1(BinaryReader reader, int base64Length)
        {
            // Values above 4 were written by a newer layout this reader cannot follow.
            if (base64Length > 4)
            {
                throw new Exception(string.Format(Resources.MessageFileVersionNotSupported, "1", base64Length));
            }
            BatteryTestArgs returnMe = new BatteryTestArgs();
            // System voltage is stored as a double but holds the enum's integer value.
            returnMe.BatterySystemVoltage = (SystemVoltage)(int)reader.ReadDouble();
            if (base64Length >= 2) //Added Temperature in Celsius
            {
                // Discards the sample rate slot, which Save always writes as 0.
                reader.ReadInt32();
                returnMe.ReferenceCCA = reader.ReadInt32();
                // The stored temperature is always in Celsius, whatever the user's preferred unit.
                returnMe.CurrentTemperatureIsInDegreesFahrenheit = false;
                // Reading in celcius data
                returnMe.CurrentTemperature = reader.ReadDouble();
            }
            else // old default
            {
                // Files before sub-version 2 have no reference CCA or temperature, so 500 CCA and
                // 20 degrees are used.
                returnMe.ReferenceCCA = 500;
                returnMe.CurrentTemperature = 20;
            }
            // Load battery rating unit
            if (base64Length >= 3)
            {
                int loadedValue = reader.ReadInt32();
                // If no unit matches the stored legacy number, BatteryRatingUnit keeps its default
                // value.
                foreach (BatteryRatingUnits unit in BatteryPresets.RatingUnits)
                {
                    if (unit.LegacyNumber == loadedValue) returnMe.BatteryRatingUnit = unit;
                }
            }
            else
                returnMe.BatteryRatingUnit = BatteryPresets.RatingUnits[0];

            // Load battery type flag and reserved flags
            if (base64Length >= 4)
            {
                // true means lead acid, false means EFB/AGM/Ca; the eight following flags are
                // reserved and read only to keep the stream aligned.
                returnMe.BatteryType = reader.ReadBoolean() ?  BatteryPresets.LeadAcid : BatteryPresets.EfbAgmCa;
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
                reader.ReadBoolean();
            }
            else
            {
                returnMe.BatteryType = BatteryPresets.LeadAcid;

            }


            returnMe.CaptureTime = DateTime.FromBinary(reader.ReadInt64());
            returnMe.BatteryVoltage = BrivaVik.Signals.SignalF.Convert(Signal.LoadOne(reader));
            // If no signal is loaded, then the voltage is set to null
            if (returnMe.BatteryVoltage.Data == null || returnMe.BatteryVoltage.Data.Length == 0)
            {
                returnMe.BatteryVoltage = null;
            }

            // Current
            returnMe.BatteryCurrent = BrivaVik.Signals.SignalF.Convert(Signal.LoadOne(reader));
            // If no signal is loaded, then the current is set to null
            if (returnMe.BatteryCurrent.Data == null || returnMe.BatteryCurrent.Data.Length == 0)
            {
                returnMe.BatteryCurrent = null;
            }

            // Extra voltage
            returnMe.ExtraVoltage = new Signal[0];
            // The extra voltage block is read only if bytes remain, so a file ending after the
            // current signal loads with no extra voltages.
            if (base64Length >= 1 && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                int extraVoltageCount = reader.ReadInt32();
                // A count larger than the remaining bytes cannot be valid, since each signal needs
                // at least one byte; this also stops a huge array allocation.
                if (extraVoltageCount < 0 || extraVoltageCount > reader.BaseStream.Length - reader.BaseStream.Position)
                {
                    throw new Exception(string.Format(MelnoZa.Common.Properties.Resources.CouldNotLoadFromStream, ExpectedFileTypeId));
                }
                returnMe.ExtraVoltage = new Signal[extraVoltageCount];
                returnMe.ExtendedDrop = (extraVoltageCount > 0);
                for(int i = 0; i < returnMe.ExtraVoltage.Length; ++i)
                {
                    try
                    {
                        returnMe.ExtraVoltage[i] = Signal.LoadOne(reader);

                        // An empty extra signal may be followed by a flag and the size of a saved
                        // main signal, which are skipped.
                        if (returnMe.ExtraVoltage[i].Data.Length == 0)
                        {
                            // Check if the main signal have been serialized
                            bool mainHasBeenSaved = reader.ReadBoolean();
                            if(mainHasBeenSaved)
                            {
                                // Jump over all the data to get to the next signal
                                int serializedMainSignalSize = reader.ReadInt32();
                                reader.BaseStream.Position += serializedMainSignalSize;
                            }
                        }


                        // If no signal is loaded, then the voltage is set to null
                        if (returnMe.ExtraVoltage[i].Data == null || returnMe.ExtraVoltage[i].Data.Length == 0)
                        {
                            returnMe.ExtraVoltage[i] = null;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed extra signal is logged and left null, and loading goes on from
                        // wherever the stream position ended.
                        Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "StartTest:LoadVer_1, error loading extra voltage", true);
                    }
                    
                }
            }


            return returnMe;
        }



        /// <summary>
        /// Always writes version 1, sub-version 4, so files written here carry every field LoadVer1
        /// knows.
        /// </summary>
        private static void Save(BinaryWriter writer, BatteryTestArgs toSave, bool saveAllSettings)
        {
            bool reserved = false;
            // File header
            writer.Write(ExpectedFileTypeId);

            int version = 1;
            int base64Length = 4;
            writer.Write(version);
            writer.Write(base64Length);


            // Data
            writer.Write((double)(int)toSave.BatterySystemVoltage);
            writer.Write(0); // No sample rate

            writer.Write(toSave.ReferenceCCA);

            writer.Write(toSave.CurrentTemperatureInDegreesCelsius);

            writer.Write(toSave.BatteryRatingUnit.LegacyNumber);
            bool typeFlag = BatteryPresets.LeadAcid.Equals(toSave.BatteryType);
            writer.Write(typeFlag);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);
            writer.Write(reserved);



            writer.Write(toSave.CaptureTime.ToBinary());
            // A signal that is not ICompressibleSave, including a null one, is written as an empty
            // SignalF so the loader still finds a signal record.
            if (toSave.BatteryVoltage is ICompressibleSave)
            {
                (toSave.BatteryVoltage as ICompressibleSave).SaveData(writer, saveAllSettings);
            }
            else
            {
                (new SignalF(0)).Save(writer);
            }



            if(toSave.BatteryCurrent is ICompressibleSave)
            {
                (toSave.BatteryCurrent as ICompressibleSave).SaveData(writer, saveAllSettings);
            }
            else
            {
                (new SignalF(0)).Save(writer);
            }


            
            // When there is no extended drop a count of 0 is written, so the loader sees an empty
            // extra voltage list.
            if (toSave.ExtendedDrop == true)
            {
                writer.Write(toSave.ExtraVoltage.Length);
                for(int i = 0; i < toSave.ExtraVoltage.Length; ++i)
                {
                    Signal serializedSignal = toSave.ExtraVoltage[i] ?? new SignalF(0);

                    if (serializedSignal is ICompressibleSave)
                    {
                        (serializedSignal as ICompressibleSave).SaveData(writer, saveAllSettings);
                        
                    }
                    else
                    {
                        serializedSignal.Save(writer);
                    }
                }
            }
            else
                writer.Write(0);

            return;
        }
    }
}
