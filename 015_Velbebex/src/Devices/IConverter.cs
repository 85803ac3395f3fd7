/*
 * Declares what a capture device exposes: driver handle, information, state and connection flags,
 * channels, trigger, time base, capture mode and driver version. Start, Stop and GetData run a
 * capture and return signals, and further calls cover probe statuses, pinging and calibrating a
 * channel by index. Events announce connection changes, over-range, ready data, the running state
 * and intelligent probe changes.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Drivers;
using NorleFen.DalDefinitions.Probes;

namespace Velbebex.Devices
{
    public interface IConverter : IDisposable
    {
        DriverHandle Handle { get; }

        VelbebexDeviceInformation Information { get; }

        DeviceStates State { get; }

        bool IsDataAvailable { get; }

        bool IsConnected { get; }

        bool IsLessThanThreeChannels { get; }

        IList<IChannel> Channel { get; }

        ITrigger Trigger { get; }

        ITimeBase TimeBase { get; }

        CaptureModes CaptureMode { get; set; }

        bool NvhEnabled { get; set; }

        Version DriverVersion { get; }

        void Close();

        void DisableAllChannels();

        void ResetAllChannels();

        void Start();

        void Stop();

        BrivaVik.Signals.Signal[] GetData();

        IDeviceProbeStatus[] GetChannelProbeStatuses();

        void Ping();

        CalibrationProcessResult CalibrateChannel(int channelIndex);

        event EventHandler Connected;

        event EventHandler Disconnected;

        event EventHandler OverRange;

        event EventHandler DataReady;

        event EventHandler StateRunning;

        /// <summary>
        /// Unlike the other events this one is a plain Action and carries no sender or arguments.
        /// </summary>
        event Action IntelligentProbeStateChanged;
    }
}
