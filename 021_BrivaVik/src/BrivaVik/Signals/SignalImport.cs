/*
 * Reads a Matlab 4 save-file, which is a run of header-prefixed variables, into an array of Signal
 * objects. The public FromMatlab4 opens the file and passes a reader to the private overload. That
 * overload reads one header at a time, uses ReadElementCount to check each array's size against
 * the bytes left, and uses GetSignalForRecord to find the signal that a time offset or scale
 * variable belongs to. Offset and scale variables can only reach signals already read, so each
 * must come after its data variable. TrimMatlab5 and Trim work on plain strings, apart from the
 * reader.
 */
using System;
using BrivaVik.Data.Files;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Converters;

namespace BrivaVik.Signals
{
    /// <summary>
    /// Imports signals from 2 different file formats and returns the signals.
    /// </summary>
    public static class SignalImport
    {
        #region .mat
        /// <summary>
        /// Strips matching wrapper pairs from both ends until none is left. The pairs are a leading
        /// '\n' with a trailing space, a leading '\r' with a trailing '\n', and '[' with ']'. Trim
        /// runs before each pass, so "\t[[ab]]\t" becomes "[[ab]]", then "[ab]", then "ab".
        /// </summary>
        private static string TrimMatlab5(string str)
        {
            string acc = (string)str.Clone();

            bool needsprocessing = true;
            while (needsprocessing)
            {
                // Only a pass that removes a pair asks for another, so the loop ends once both
                // ends match no pair.
                needsprocessing = false;
                acc = Trim(acc);
                if (acc.Length == 0)
                    break;
                //is there a leading or trailing linefeed/CR/whitespace?
                if (acc[0] == '\n' && acc[acc.Length - 1] == ' ')
                {
                    acc = acc.Substring(1, acc.Length - 2);
                    needsprocessing = true;
                }
                else if (acc[0] == '\r' && acc[acc.Length - 1] == '\n')
                {
                    acc = acc.Substring(1, acc.Length - 2);
                    needsprocessing = true;
                }
                else if (acc[0] == '[' && acc[acc.Length - 1] == ']')
                {
                    acc = acc.Substring(1, acc.Length - 2);
                    needsprocessing = true;
                }
            }
            return acc;
        }

        /// <summary>
        /// Throws ArgumentNullException on null and returns "" for an empty string. Otherwise it
        /// cuts leading characters, then trailing ones, that IsNullOrWhiteSpace accepts.
        /// </summary>
        private static string Trim(string theString)
        {
            if (theString == null)
                throw new ArgumentNullException("theString");
            if (theString == "")
                return "";
            string acc = (string)theString.Clone();
            int left = 0;
            while (left < acc.Length)
            {
                if (!IsNullOrWhiteSpace(acc[left]))
                    break;
                left++;
            }

            // If every character was cut, acc is now empty, right starts at -1, and the check
            // below returns "".
            acc = acc.Substring(left);

            int right = acc.Length - 1;
            while (right >= 0)
            {
                if (!IsNullOrWhiteSpace(acc[right]))
                    break;
                right--;
            }
            //was there one left?
            if (right < 0)
                return ""; //completely gone!
            else
                acc = acc.Substring(0, right + 1);
            return acc;

        }

        /// <summary>
        /// Only tab and '/' count here. Spaces, line breaks and every other character return false,
        /// so Trim keeps them.
        /// </summary>
        private static bool IsNullOrWhiteSpace(char chr)
        {
            if (chr == '\t')
                return true;
            else if (chr == '/')
                return true;
            else
                return false;            
        }

        /// <summary>
        /// Import a collection of signals from a Matlab 4 save-file.
        /// </summary>
        /// <param name="filename">Filename for the file.</param>
        /// <returns>Signals stored in the Matlab4 file</returns>
        public static Signal[] FromMatlab4(string filename)
        {
            // The using block disposes the reader and its file stream even when parsing throws.
            using (BinaryReader br = new BinaryReader(File.OpenRead(filename), Encoding.ASCII))
                return FromMatlab4(br);
        }

        /// <summary>
        /// Takes the header's Sequence as the element count. It rejects negative counts, counts
        /// above int.MaxValue, and counts that need more bytes than remain. For example, with 100
        /// bytes left and 8-byte elements, at most 12 elements pass, and 13 throws.
        /// </summary>
        private static int ReadElementCount(SignalRecord hdr, BinaryReader br, int elementSize)
        {
            long count = (long)hdr.Sequence;
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            if (count < 0 || count > int.MaxValue || count > remaining / elementSize)
                throw new BrivaVikFileErrorException("Matlab4 variable size does not fit in the file: " + hdr.Sequence.ToString());
            return (int)count;
        }

        private static Signal GetSignalForRecord(List<Signal> acc, string name)
        {
            // The index is the first character's code minus 94, so a code of 95 selects the second
            // signal read. Codes below 94, or at or past the number of signals loaded so far,
            // throw.
            int index = (int)name[0] - 94;
            if (index < 0 || index >= acc.Count)
                throw new BrivaVikFileErrorException("Supplied Matlab4 file contains a record for an unknown signal. Name of offending variable: " + name);
            return acc[index];
        }

        private static Signal[] FromMatlab4(BinaryReader br)
        {
            long length = br.BaseStream.Length;
            List<Signal> acc = new List<Signal>();
            // Each pass reads one whole variable: a header, a name, then its payload.
            while (br.BaseStream.Position < length)
            {
                SignalRecord hdr = new SignalRecord(br);
                // Only Mode 0 is read. Any other value stops the import with an exception.
                if (hdr.Mode != 0)
                    throw new BrivaVikFileErrorException("Unsupported Matlab4 variable type: " + hdr.Mode.ToString());
                // Level is the stored name length, including a final character that the next line
                // drops. It must be at least 1 and must fit in the bytes that remain.
                if (hdr.Level < 1 || hdr.Level > length - br.BaseStream.Position)
                    throw new BrivaVikFileErrorException("Invalid Matlab4 variable name length: " + hdr.Level.ToString());
                string name = (new string(br.ReadChars(hdr.Level), 0, hdr.Level - 1));
                // A two-character name ending in ']' marks a data variable. Its first character is
                // kept in Text and later matched by GetSignalForRecord.
                if (name.Length == 2)
                {
                    if (name[1] == ']')
                    {                        
                        Signal newSignal;
                        // Phase picks the Signal subtype and element size. Each loop fills Data in
                        // file order, with one reader call per element.
                        switch (hdr.Phase)
                        {
                            case Matlab4Precision.Unsigned8:
                                newSignal = new SignalB(ReadElementCount(hdr, br, 1));
                                for (int i = 0; i < ((SignalB)newSignal).Data.Length; i++)
                                    ((SignalB)newSignal).Data[i] = br.ReadByte();
                                break;
                            case Matlab4Precision.Unsigned16:
                                newSignal = new SignalUS(ReadElementCount(hdr, br, 2));
                                for (int i = 0; i < ((SignalUS)newSignal).Data.Length; i++)
                                    ((SignalUS)newSignal).Data[i] = br.ReadUInt16();
                                break;
                            case Matlab4Precision.Signed16:
                                newSignal = new SignalS(ReadElementCount(hdr, br, 2));
                                for (int i = 0; i < ((SignalS)newSignal).Data.Length; i++)
                                    ((SignalS)newSignal).Data[i] = br.ReadInt16();
                                break;
                            case Matlab4Precision.Signed32:
                                newSignal = new SignalI(ReadElementCount(hdr, br, 4));
                                for (int i = 0; i < ((SignalI)newSignal).Data.Length; i++)
                                    ((SignalI)newSignal).Data[i] = br.ReadInt32();
                                break;
                            case Matlab4Precision.Single:
                                newSignal = new SignalF(ReadElementCount(hdr, br, 4));
                                for (int i = 0; i < ((SignalF)newSignal).Data.Length; i++)
                                    ((SignalF)newSignal).Data[i] = br.ReadSingle();
                                break;
                            case Matlab4Precision.Double:
                                newSignal = new SignalD(ReadElementCount(hdr, br, 8));
                                for (int i = 0; i < ((SignalD)newSignal).Data.Length; i++)
                                    ((SignalD)newSignal).Data[i] = br.ReadDouble();
                                break;
                            default:
                                throw new BrivaVikFileErrorException("Unknown Matlab4 precision: " + hdr.Phase.ToString());
                        }
                        newSignal.Text = "Loaded from Matlab4 File ~ var " + name[0].ToString();
                        // These 1e-3 defaults remain unless a later offset or scale variable for
                        // this signal replaces them.
                        newSignal.OffsetX = (double)(1e-3);
                        newSignal.ScaleX = (double)(1e-3);
                        acc.Add(newSignal);
                        // This skips the name checks below. Without it, a data variable would
                        // reach the final else and throw.
                        continue;
                    }
                }
                // A two-character name with character 30 in second place is rejected as an
                // unsupported save-file.
                if (name.Length == 2 && name[1] == (char)30)
                {
                    throw new BrivaVikFileErrorException("Unsupported Matlab 4 Save-File. This application only supports save-files from Matlab version 7 (R14SP3) and later.");
                }
                else if (name.Length == 27 && name.EndsWith("_TimeScaleOffsetFactor"))
                {
                    // An offset variable must hold exactly one double. The signal is chosen by the
                    // name's first character, and any other shape throws.
                    if (hdr.Phase == Matlab4Precision.Double && hdr.Sequence == 1)
                        GetSignalForRecord(acc, name).OffsetX = br.ReadDouble();
                    else
                        throw new BrivaVikFileErrorException("Unexpected offset record at _" + name[0].ToString() + "_TimeScaleOffsetFactor");                    
                }
                else if (name.Length == 26 && name.EndsWith("_TimeScaleScaleFactor"))
                {
                    // A scale variable follows the same rule: one double, applied to ScaleX of the
                    // signal its first character selects.
                    if (hdr.Phase == Matlab4Precision.Double && hdr.Sequence == 1)
                        GetSignalForRecord(acc, name).ScaleX = br.ReadDouble();
                    else
                        throw new BrivaVikFileErrorException("Unexpected scale record at _" + name[0].ToString() + "_TimeScaleScaleFactor");
                }
                else
                {
                    // Any name that matches none of the patterns above ends the import. Nothing is
                    // returned for that file.
                    throw new BrivaVikFileErrorException("Supplied Matlab4 file contains signals/record with unexpected names. Name of offending variable: " + name);
                }                
            }
            // Signals come back in the order their data variables appear in the file.
            return acc.ToArray();
        }
        #endregion
    }
}
