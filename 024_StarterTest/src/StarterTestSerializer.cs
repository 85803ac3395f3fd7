/*
 * Writes a test as a tagged, versioned binary record and reads it back. Save writes the stream id,
 * format version 1 and revision 0, the capture time, the event log, and then the voltage and
 * current signals. Load skips an optional container header and checks the id. It accepts only
 * major version 1 with a revision no higher than 0, then reads the fields in the same order Save
 * wrote them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using MelnoZa.Common.Properties;
using BrivaVik.Signals;
using StarterTest.Analyser;

/// <summary>
/// Reads and writes this plugin's own stream. Load must read the fields in exactly the order Save
/// writes them.
/// </summary>
internal static class StarterTestSerializer
{
    /// <summary>
    /// Load throws for any other major version.
    /// </summary>
    public const int FormatVersion = 1;

    /// <summary>
    /// LoadFromFileStream_1_0 refuses files whose minor version is higher than this.
    /// </summary>
    public const int Revision = 0;

    /// <summary>
    /// Same text as the plugin descriptor's Name.
    /// </summary>
    private const string StarterTestStreamId = "StarterTest";

    [SuppressMessage("ReSharper", "UnusedVariable", Justification = "Dummy signal variables for Legacy file")]
    public static StarterTestArgs Load(BinaryReader br)
    {
        string streamIdentificationString = br.ReadString();

        // An optional container header can come first. For "MelnoZaFile", its versions and its
        // name and extension pairs are read and dropped, and the next string must then be the
        // stream id.
        if (streamIdentificationString.StartsWith("MelnoZa"))
        {
            if (streamIdentificationString == "MelnoZaFile")
            {
                int majorVersionFile = br.ReadInt32();

                int minorVersionFile = br.ReadInt32();

                int fileCount = br.ReadInt32();

                for (int i = 0; i < fileCount; i++)
                {
                    string nameOfFile = br.ReadString();
                    string extensionOfFile = br.ReadString();
                }
            }

            // For any other string that starts with MelnoZa, only that one string is skipped
            // before the stream id is read.
            streamIdentificationString = br.ReadString();
        }

        if (streamIdentificationString != StarterTestStreamId)
        {
            throw new Exception(string.Format(Resources.CouldNotLoadFromStream, StarterTestStreamId));
        }

        // The minor version is passed on so the version 1 reader can refuse revisions it does not
        // know.
        int majorVersion = br.ReadInt32();
        int minorVersion = br.ReadInt32();

        StarterTestArgs loadFromFileStreamResult;
        if (majorVersion == FormatVersion)
        {
            loadFromFileStreamResult = LoadFromFileStream_1_0(br, majorVersion, minorVersion);
        }
        else
        {
            // Unknown version
            throw new Exception(string.Format(Resources.Message_FileVersionNotSupport, majorVersion, minorVersion));
        }

        return loadFromFileStreamResult;
    }

    public static void Save(BinaryWriter bw, StarterTestArgs starterTestResults)
    {
        // Write to file stream
        bw.Write(StarterTestStreamId);
        bw.Write(FormatVersion);
        bw.Write(Revision);
        // ToBinary keeps the DateTime kind, which DateTime.FromBinary restores on load.
        bw.Write(starterTestResults.CaptureTime.ToBinary());

        int eventLogCount = starterTestResults.EventLog.Count;
        bw.Write(eventLogCount);

        for (int i = 0; i < eventLogCount; ++i)
        {
            bw.Write(starterTestResults.EventLog[i]);
        }

        if (starterTestResults.BatteryVoltage != null)
        {
            starterTestResults.BatteryVoltage.Save(bw);
        }
        else
        {
            // A missing signal is written as an empty SignalS, so the record keeps both signal
            // slots. Load turns a signal with no data back into null.
            new SignalS(0).Save(bw);
        }

        if (starterTestResults.BatteryCurrent != null)
        {
            starterTestResults.BatteryCurrent.Save(bw);
        }
        else
        {
            new SignalS(0).Save(bw);
        }
    }

    private static StarterTestArgs LoadFromFileStream_1_0(BinaryReader br, int majorVersion, int minorVersion)
    {
        if (minorVersion > Revision)
        {
            throw new Exception(string.Format(Resources.Message_FileVersionNotSupport, majorVersion, minorVersion));
        }

        StarterTestArgs starterTestResults = new StarterTestArgs
        {
            CaptureTime = DateTime.FromBinary(br.ReadInt64())
        };

        int eventLogCount = br.ReadInt32();

        for (int i = 0; i < eventLogCount; ++i)
        {
            starterTestResults.EventLog.Add(br.ReadString());
        }

        // Each signal is converted to SignalF whatever type was saved, and one with no data
        // becomes null. A file saved without a voltage capture therefore loads with HasData false.
        starterTestResults.BatteryVoltage = SignalF.Convert(Signal.LoadOne(br));
        if (starterTestResults.BatteryVoltage.Data == null || starterTestResults.BatteryVoltage.Data.Length == 0)
        {
            starterTestResults.BatteryVoltage = null;
        }

        starterTestResults.BatteryCurrent = SignalF.Convert(Signal.LoadOne(br));
        if (starterTestResults.BatteryCurrent.Data == null || starterTestResults.BatteryCurrent.Data.Length == 0)
        {
            starterTestResults.BatteryCurrent = null;
        }

        return starterTestResults;
    }
}
