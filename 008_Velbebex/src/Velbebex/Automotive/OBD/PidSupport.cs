/*
 * Tracks, for each PID from 0 to 255, whether the vehicle reports it as supported, by walking the
 * OBD-II support requests at 0x00, 0x20, 0x40 and so on. A range is requested only when an earlier
 * answer marked its support PID Supported. A good response marks the whole range NotSupported and
 * then sets the reported PIDs to Supported. The walk stops after 0xE0, at a support PID that is
 * not supported, or after four failed tries at one range. Callers drive it one step at a time
 * through CheckSupportForMorePids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Velbebex.Automotive.OBD.Commands;

namespace Velbebex.Automotive.OBD
{
    public class PidSupport
    {
        private const int MaxPid = 255;
        private const int MaxNumberSupportPidChecksBeforeGivingUpOnLastSupportedPid = 4; // Some vehicle endless loop this
        private const int MinResponseLength = 6;
        /// <summary>
        /// Indexed directly by PID number, hence MaxPid + 1 entries.
        /// </summary>
        private readonly PidSupportStatus[] pidSupportStatuses = new PidSupportStatus[MaxPid + 1];
        /// <summary>
        /// Steps by 0x20 from 0 while checking; any value above 0xE0 means the walk is finished.
        /// </summary>
        private int lastChecked20PidSupportPid;
        /// <summary>
        /// Failed tries at the current range since the last success; reset on success and when the
        /// walk gives up.
        /// </summary>
        private int checkCount;

        public PidSupport()
        {
            Reset();
        }

        /// <summary>
        /// Example: after ranges 0x00 and 0x20 succeed the pointer is 0x40, and if the 0x20 answer
        /// did not list 0x40, its status is NotSupported and checking is complete.
        /// </summary>
        public bool AllPidSupportChecksAreComplete =>
            lastChecked20PidSupportPid > 0xE0 ||
            GetPidSupportStatus(lastChecked20PidSupportPid) != PidSupportStatus.Supported;

        public void Reset()
        {
            for (int i = 0; i <= MaxPid; i++)
            {
                pidSupportStatuses[i] = PidSupportStatus.Unchecked;
            }

            // Seeds the walk so that the first step sends the 0x00 request.
            pidSupportStatuses[0] = PidSupportStatus.Supported; // Pretend pid 0x00 is supported
            lastChecked20PidSupportPid = 0; // Pid 0
            checkCount = 0;
        }

        /// <summary>
        /// This function needs to be called multiple times if the vehicle supports Pids in a high range like that last range
        /// (0xE0-0xFF), because then 4 * 0x20 Pids need to be checked.
        /// </summary>
        public bool CheckSupportForMorePids(ObdiiDevice device)
        {
            if (AllPidSupportChecksAreComplete)
            {
                return false;
            }

            // The pointer is at most 0xE0 here because the completion check above returned false.
            if (CheckCurrentPidSupportStatus(device, (ObdiiPid)(byte)lastChecked20PidSupportPid))
            {
                lastChecked20PidSupportPid += 0x20;
                checkCount = 0;

                if (AllPidSupportChecksAreComplete)
                {
                    // Runs only on this success path; a walk stopped by
                    // GoToNextSupportPidOrStopChecking leaves the later PIDs Unchecked.
                    PrepareForMorePidSupportChecksViaOtherPids();
                }

                return true;
            }

            checkCount++;
            // Example: four null or short responses in a row for the same range reach the limit of
            // 4 and end the walk.
            if (checkCount >= MaxNumberSupportPidChecksBeforeGivingUpOnLastSupportedPid)
            {
                GoToNextSupportPidOrStopChecking();
                checkCount = 0;
            }
            return false;
        }

        /// <summary>
        /// This function will only return false if the vehicle is no longer connected. It should return true as soon as
        /// one request is sent with a response. It stops sending requests after it gets a response to a request,
        /// at which point the pid support checks are completed and are all marked as Supported or NotSupported.
        /// </summary>
        public bool TestVehicleConnectionViaPidSupportRequest(ObdiiDevice device)
        {
            // Once discovery is done the 0x00 request is resent as a liveness probe; until then
            // the probe also serves as the next discovery step.
            return AllPidSupportChecksAreComplete
                ? CheckCurrentPidSupportStatus(device, ObdiiPid.Pids01To20Supported)
                : CheckSupportForMorePids(device);
        }

        public PidSupportStatus GetPidSupportStatus(int pid)
        {
            // Values outside the table, such as 0x100 after the last range, read as NotSupported
            // instead of throwing.
            if (pid < 0 || pid > MaxPid)
            {
                return PidSupportStatus.NotSupported;
            }

            return pidSupportStatuses[pid];
        }

        public PidSupportStatus GetPidSupportStatus(ObdiiPid pid)
        {
            // The byte cast keeps the value within 0 to 255.
            return GetPidSupportStatus((byte)pid);
        }

        public List<int> GetSupportedPids()
        {
            var supportedPids = new List<int>();
            for (int pid = 0; pid < pidSupportStatuses.Length; pid++)
            {
                if (pidSupportStatuses[pid] == PidSupportStatus.Supported)
                {
                    supportedPids.Add(pid);
                }
            }

            return supportedPids;
        }

        public List<string> GetSupportedPidsAsHex()
        {
            var supportedPidsAsHex = new List<string>();
            foreach (var pidAsInt in GetSupportedPids())
            {
                // "X2" gives two uppercase hex digits, for example 10 becomes "0A".
                supportedPidsAsHex.Add(pidAsInt.ToString("X2"));
            }

            return supportedPidsAsHex;
        }

        public string GetSupportedPidsAsString()
        {
            var supportedPidsAsHex = GetSupportedPidsAsHex();
            // Produces space-separated hex, such as "0C 0D 20".
            var sb = new StringBuilder();
            for (var i = 0; i < supportedPidsAsHex.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(' ');
                }

                var pidAsString = supportedPidsAsHex[i];
                sb.Append(pidAsString);
            }

            return sb.ToString();
        }

        private void PrepareForMorePidSupportChecksViaOtherPids()
        {
            for (int pid = 0; pid <= MaxPid; pid++)
            {
                if (pidSupportStatuses[pid] == PidSupportStatus.Unchecked)
                {
                    pidSupportStatuses[pid] = PidSupportStatus.NotSupported;
                }
            }
        }

        private void GoToNextSupportPidOrStopChecking()
        {
            // Any value above 0xE0 makes AllPidSupportChecksAreComplete true.
            lastChecked20PidSupportPid = 0xE1; // Stop checking
        }

        private bool CheckCurrentPidSupportStatus(ObdiiDevice device, ObdiiPid pid)
        {
            // Only the range-request PIDs are accepted; any other PID throws.
            if (!ObdiiPidsSupportedRequest.PidIsASupportCheckingPid(pid))
            {
                throw new Exception("Invalid PID");
            }

            // A range is queried only if an earlier answer marked its support PID, or if it is
            // 0x00, which Reset seeds.
            if (GetPidSupportStatus(pid) == PidSupportStatus.Supported)
            {
                var request = new ObdiiPidsSupportedRequest(pid);
                byte[] response = device.SendPidRequest(request);

                // A null response, or one shorter than MinResponseLength bytes, counts as no
                // answer and returns false without touching the table.
                if (response != null &&
                    response.Length >= MinResponseLength)
                {
                    request.InterpretRawResponseData(response);

                    int pidSupportRangeLowerBound = ObdiiPidsSupportedRequest.GetPidSupportRangeLowerBound(pid);
                    int pidSupportRangeUpperBound = ObdiiPidsSupportedRequest.GetPidSupportRangeUpperBound(pid);
                    for (int pidFromRange = pidSupportRangeLowerBound; pidFromRange <= pidSupportRangeUpperBound; pidFromRange++)
                    {
                        // Clearing the range first means PIDs missing from the response end up
                        // NotSupported rather than Unchecked.
                        pidSupportStatuses[pidFromRange] = PidSupportStatus.NotSupported;
                    }
                    foreach (int pidFromRange in request.Result)
                    {
                        pidSupportStatuses[pidFromRange] = PidSupportStatus.Supported;
                    }

                    return true;
                }
            }
            return false;
        }
    }
}
