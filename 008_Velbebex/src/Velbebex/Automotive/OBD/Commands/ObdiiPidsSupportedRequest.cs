/*
 * Builds and decodes the mode-1 "supported PIDs" requests at 0x00, 0x20 and so on up to 0xE0. A
 * response carries four bitmask bytes after the mode and PID bytes. Each set bit marks one of the
 * 32 PIDs that follow the request PID, most significant bit first. The static bound helpers give
 * that range, and InterpretRawResponseData turns the bits into a list of PID numbers, dropping any
 * above 0xFF. Cloning copies the list so that clones never share it.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    /// <remarks>
    /// Modified from the ObdiiPidSupported version in that this one can
    /// actually be used with ISO15765 protocols.
    /// </remarks>

    public class ObdiiPidsSupportedRequest : ObdiiBase<List<int>>
    {
        private readonly byte m_Pid;

        public ObdiiPidsSupportedRequest(byte pid = 0x00)
        {
            m_Pid = pid;

            // Only the eight multiples of 0x20 are accepted; any other value throws, so no object
            // is returned.
            if (!PidIsASupportCheckingPid(pid))
            {
                throw new Exception("Invalid PID passed to ObdiiPidsSupported constructor");
            }
        }

        public ObdiiPidsSupportedRequest(ObdiiPid pid) : this((byte)pid)
        {
            
        }

        public override uint TimeoutInMilliseconds
        {
            get { return 150; }
        }

        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.Mode1; }
        }

        public override byte Pid
        {
            get { return m_Pid; }
        }

        public override string Name
        {
            get { return "Supported Pids"; }
        }

        public override string Formula
        {
            get { throw new NotSupportedException();}
        }

        public static bool PidIsASupportCheckingPid(byte pid)
        {
            return (pid == 0x00 || pid == 0x20 || pid == 0x40 || pid == 0x60 || pid == 0x80 || pid == 0xA0 || pid == 0xC0 || pid == 0xE0);
        }

        public static bool PidIsASupportCheckingPid(ObdiiPid pid)
        {
            return PidIsASupportCheckingPid((byte)pid);
        }
        
        public static int GetPidSupportRangeLowerBound(byte supportCheckingPid)
        {
            // The range starts one above the request PID, so 0x20 gives 0x21.
            return (supportCheckingPid + 0x01);
        }

        public static int GetPidSupportRangeLowerBound(ObdiiPid supportCheckingPid)
        {
            return GetPidSupportRangeLowerBound((byte) supportCheckingPid);
        }

        public static int GetPidSupportRangeUpperBound(byte supportCheckingPid)
        {
            // The last block stops one short so the bound stays within a byte: 0xE0 gives 0xE1 +
            // 30 = 0xFF, while 0x20 gives 0x21 + 31 = 0x40.
            if (supportCheckingPid == 0xE0)
            {
                return GetPidSupportRangeLowerBound(supportCheckingPid) + 30; 
            }

            return GetPidSupportRangeLowerBound(supportCheckingPid) + 31;
        }

        public static int GetPidSupportRangeUpperBound(ObdiiPid supportCheckingPid)
        {
            return GetPidSupportRangeUpperBound((byte)supportCheckingPid);
        }

        public override void InterpretRawResponseData(byte[] response)
        {
            // Responses shorter than six bytes leave Result unchanged, so it may still be null or
            // hold an earlier list.
            if (response.Length >= 6)
            {
                int lowerBound = GetPidSupportRangeLowerBound(Pid);

                //the + 2 is to offset past the id and pid
                var pidsSupported = new List<int>();

                // Each of the four bitmask bytes covers eight consecutive PIDs; for request 0x00,
                // response[2] = 0x80 on its own adds PID 0x01.
                AddToListIfBitIsSet(response[2], lowerBound, pidsSupported); //the '+ 2' is to skip the 'pid ID' and the actual 'pid'
                AddToListIfBitIsSet(response[3], lowerBound + 8, pidsSupported);
                AddToListIfBitIsSet(response[4], lowerBound + 16, pidsSupported);
                AddToListIfBitIsSet(response[5], lowerBound + 24, pidsSupported);
                // For request 0xE0, the lowest bit of response[5] maps to 0xE1 + 24 + 7 = 0x100,
                // which this step removes.
                RemoveOutOfRangePids(pidsSupported);

                Result  = pidsSupported;
            }
        }

        protected override void PerformManualCloningOperations(IObdiiPidLowerRequest newClone)
        {
            base.PerformManualCloningOperations(newClone);

            var newObdiiPidsSupportedRequest = newClone as ObdiiPidsSupportedRequest;

            if (newObdiiPidsSupportedRequest != null)
            {
                // A new list is made so that later edits to one object's list do not reach the
                // other.
                newObdiiPidsSupportedRequest.Result = (Result == null) ? null : new List<int>(Result);
            }
        }
        

        private static void AddToListIfBitIsSet(byte response, int lowerBound, List<int> pidsSupported)
        {
            // Bit 0x80 maps to the lowest of the eight PIDs and bit 0x01 to the highest.
            if ((response & 0x80) != 0)
            {
                pidsSupported.Add(lowerBound);
            }
            if ((response & 0x40) != 0)
            {
                pidsSupported.Add(lowerBound+1);
            }
            if ((response & 0x20) != 0)
            {
                pidsSupported.Add(lowerBound+2);
            }
            if ((response & 0x10) != 0)
            {
                pidsSupported.Add(lowerBound+3);
            }
            if ((response & 0x08) != 0)
            {
                pidsSupported.Add(lowerBound+4);
            }
            if ((response & 0x04) != 0)
            {
                pidsSupported.Add(lowerBound+5);
            }
            if ((response & 0x02) != 0)
            {
                pidsSupported.Add(lowerBound+6);
            }
            if ((response & 0x01) != 0)
            {
                pidsSupported.Add(lowerBound+7);
            }
        }

        private static void RemoveOutOfRangePids(List<int> pidsSupported)
        {
            // Walks backward so that RemoveAt never shifts items not yet visited.
            for (int i = pidsSupported.Count - 1; i >= 0; i--)
            {
                int pid = pidsSupported[i];
                if (pid < 0 || pid > 0xFF)
                {
                    pidsSupported.RemoveAt(i);
                }
            }
        }
    }
}
