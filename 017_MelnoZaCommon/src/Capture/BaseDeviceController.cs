/*
 * Base for capture device controllers: subclasses supply Start, Stop, Dispose and a Converter, and
 * call the protected raisers to publish three new signals, min/max updates and connect or
 * disconnect events to subscribers.
 */
using System;
using BrivaVik.Signals;
using System.Windows.Forms;


namespace MelnoZa.Common.Capture
{
    public abstract class BaseDeviceController : IDisposable
    {
        public abstract void Start();
        public abstract void Stop();
        public abstract void Dispose();

        public event Action<double, double> NewMinMax;
        public event Action<SignalF, SignalF, SignalF> NewData;
        public event Action Disconnected;
        public event Action Connected;

        protected virtual void OnDisconnected()
        {
            Disconnected?.Invoke();
        }

        protected virtual void OnConnected()
        {
            Connected?.Invoke();
        }

        protected virtual void OnNewData(SignalF vibration, SignalF vibration2, SignalF opto)
        {
            NewData?.Invoke(vibration, vibration2, opto);
        }

        /// <summary>
        /// Not virtual, and it passes on only the low and high ends of the signal's Y range, not
        /// the signal itself.
        /// </summary>
        protected void OnNewMinMax(Signal s)
        {
            NewMinMax?.Invoke(s.RangeY.Low, s.RangeY.High);
        }

        public abstract Velbebex.Devices.IConverter Converter { get; set; }
    }
}
