/*
 * Shared base for balance analysers that attaches to a device controller and turns each batch of
 * vibration and strobe signals into change-notifying properties. A batch arrives through the
 * controller's NewData event and is moved onto a thread-pool task. There it is stored in the
 * signal properties, which trigger validation, and run through every action in RefreshMethods.
 * Finally it is passed to the derived class's DataReady under _lockObj. The same lock guards
 * controller swaps and disconnect cleanup. Property change events are raised through the invoker
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Licence;
using MelnoZa.Common.Security;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;
using ComponentModer = System.ComponentModel;

namespace PropshaftBalancing.Analyser.Common
{
    public abstract class BaseBalanceAnalyser : IBalanceAnalyser, ComponentModer.INotifyPropertyChanged, IDisposable
    {
        #region Members
        /// <summary>
        /// Serialises controller replacement, disconnect cleanup and DataReady calls. Signal
        /// property writes and refresh actions run outside it.
        /// </summary>
        private readonly object _lockObj;

        #region PUBLIC PROPERTIES FOR THE ENGINE PLUGIN
        /// <summary>
        /// Keyed by vector role. The Realtime entry is removed when the device disconnects.
        /// </summary>
        private Dictionary<BalancingVectorType, BalancingVector> _currentPhasePoints;
        private int _currentRPM;
        private BaseDeviceController _deviceController ;
        private SignalF _fFTSignal;
        private int _percentageComplete;
        private bool _running;
        private SignalF _strobeSignal;
        private bool _strobeSignalValid;
        private SignalF _vibrationSignal;
        private bool _vibrationSignalValid;
        #endregion PUBLIC PROPERTIES FOR THE ENGINE PLUGIN
        #region Events


        public event ComponentModer.PropertyChangedEventHandler PropertyChanged;

        #endregion Events


        #region Protected

        private readonly IBalanceUIControl _balanceUI;
        /// <summary>
        /// Detects whether a strobe signal carries a square wave; used by ValidateStrobe.
        /// </summary>
        private readonly SquareWaveDetector _yolo;

        /// <summary>
        /// Every PropertyChanged raise is wrapped in this, so handlers run wherever the
        /// caller-supplied invoker runs them.
        /// </summary>
        private readonly Action<Action> _synchronousInvoker;

        private Action<double, double> _weightUpdaterMethod;
        #endregion Protected


        #region Private Members

        /// <summary>
        /// Actions run in list order on every data batch, before DataReady. The list starts with
        /// DefaultRefresh.
        /// </summary>
        private List<Action> _refreshMethods;

        private IBalanceConfig _balanceAnalyserConfig;
        private StepController _stepController;

        /// <summary>
        /// Fixed at Nut, and Style reports it statically for every instance.
        /// </summary>
        private static readonly WeightStyle s_style = WeightStyle.Nut;

        private IWeightPlacement _weightPlacement;
        #endregion Private Members
        #endregion Members

        #region Ini
        /// <summary>
        /// The controller is created last, and its setter starts it at once, so data can arrive
        /// before the constructor has finished; the fields it relies on are set first.
        /// </summary>
        protected BaseBalanceAnalyser(Action<Action> synchronousInvoker, IBalanceUIControl balanceUI, IBalanceConfig config, IWeightPlacement weightPlacement)
        {
            _lockObj = new object();
            _balanceUI = balanceUI;
            _synchronousInvoker = synchronousInvoker;
            Config = config;
            WeightPlacement = weightPlacement;

            StepController = new StepController(_balanceUI);

            // The getter hands out this list itself, so callers can add their own refresh actions
            // after DefaultRefresh.
            RefreshMethods = new List<Action> { DefaultRefresh };
            CurrentPhasePoints = new Dictionary<BalancingVectorType, BalancingVector>();
            _yolo = new SquareWaveDetector();

            // The setter subscribes and calls Start here, inside the base constructor, so a
            // derived class's constructor body has not yet run at that point. SetupDevice is bound
            // to the derived override, and the licence check captures the UI control.
            Controller = new BalanceDeviceController(SetupDevice, converter => Licensing.CheckLicence(balanceUI, converter, "propshaft balancing", FeaturesLookup.GetInstance()));
        }
        #endregion Ini

        #region PUBLIC PROPERTIES FOR THE ENGINE PLUGIN

        public bool Running
        {
            get => _running;
            set
            {
                // The equality guard stops PropertyChanged from firing when the value is
                // unchanged. The other notifying setters follow the same pattern.
                if (value.Equals(_running)) return;
                _running = value;
                OnPropertyChanged(nameof(Running));
            }
        }

        public BaseDeviceController Controller
        {
            get => _deviceController;
            set
            {
                // There is no same-instance check, so assigning the current controller again
                // stops, unsubscribes, resubscribes and restarts it. Assigning null only detaches
                // and stops the old controller.
                lock (_lockObj)
                {
                    if (_deviceController != null)
                    {
                        _deviceController.NewData -= BaseDataReady;
                        _deviceController.Disconnected -= DeviceController_Disconnected;
                        _deviceController.Stop();
                    }

                    _deviceController = value;

                    if (_deviceController != null)
                    {
                        _deviceController.NewData += BaseDataReady;
                        _deviceController.Disconnected += DeviceController_Disconnected;
                        _deviceController.Start();
                    }
                }
            }
        }

        private void DeviceController_Disconnected()
        {
            // Holding the lock keeps this cleanup from interleaving with a DataReady call.
            lock (_lockObj)
            {
                CurrentRPM = 0;
                // Setting the signals to null also runs ValidateVibration and ValidateStrobe with
                // null. The valid flags are then forced to false explicitly.
                VibrationSignal = null;
                StrobeSignal = null;
                FFTSignal = null;

                StrobeSignalValid = false;
                VibrationSignalValid = false;
                // The dictionary is changed in place, so this removal raises no CurrentPhasePoints
                // notification.
                CurrentPhasePoints.Remove(BalancingVectorType.Realtime);
            }
        }

        public List<Action> RefreshMethods
        {
            get => _refreshMethods;
            private set => _refreshMethods = value;
        }

        public IBalanceConfig Config
        {
            get => _balanceAnalyserConfig;
            private set => _balanceAnalyserConfig = value;
        }

        public static WeightStyle Style => s_style;

        public int CurrentRPM
        {
            get => _currentRPM;
            internal set
            {
                if (value == _currentRPM) return;
                _currentRPM = value;
                OnPropertyChanged(nameof(CurrentRPM));
            }
        }

        public int PercentageComplete
        {
            get => _percentageComplete;
            internal set
            {
                if (value == _percentageComplete) return;
                _percentageComplete = value;
                OnPropertyChanged(nameof(PercentageComplete));
            }
        }

        public bool StrobeSignalValid
        {
            get => _strobeSignalValid;
            private set
            {
                if (value.Equals(_strobeSignalValid)) return;
                _strobeSignalValid = value;
                OnPropertyChanged(nameof(StrobeSignalValid));
            }
        }

        public bool VibrationSignalValid
        {
            get => _vibrationSignalValid;
            internal set
            {
                if (value.Equals(_vibrationSignalValid)) return;
                _vibrationSignalValid = value;
                OnPropertyChanged(nameof(VibrationSignalValid));
            }
        }

        public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints
        {
            get => _currentPhasePoints;
            set
            {
                // Compares dictionary references, so replacing it with another instance notifies
                // even when the contents match, while edits to the current instance never notify.
                if (Equals(value, _currentPhasePoints)) return;
                _currentPhasePoints = value;
                OnPropertyChanged(nameof(CurrentPhasePoints));
            }
        }

        public List<WeightPlacementPoint> WeightPlacementPoints
        {
            // Reads straight through to the placement object's list, so changes made there show
            // here.
            get => WeightPlacement.Weights;
            set => throw new NotImplementedException("Do we need this setter? JD");
        }

        /// <summary>
        /// The captured Vibration signal
        /// </summary>
        public SignalF VibrationSignal
        {
            get => _vibrationSignal;
            set
            {
                if (Equals(value, _vibrationSignal)) return;
                _vibrationSignal = value;
                OnPropertyChanged(nameof(VibrationSignal));
                // Validation runs after the change notification, so listeners can see the new
                // signal before VibrationSignalValid reflects it.
                ValidateVibration(_vibrationSignal);
            }
        }

        /// <summary>
        /// The captured Strobe signal
        /// </summary>
        public SignalF StrobeSignal
        {
            get => _strobeSignal;
            set
            {
                if (Equals(value, _strobeSignal)) return;
                _strobeSignal = value;
                OnPropertyChanged(nameof(StrobeSignal));
                // Same order as VibrationSignal: notify first, then recompute StrobeSignalValid.
                ValidateStrobe(_strobeSignal);
            }
        }

        public SignalF FFTSignal
        {
            get => _fFTSignal;
            set
            {
                if (Equals(value, _fFTSignal)) return;
                _fFTSignal = value;
                OnPropertyChanged(nameof(FFTSignal));
            }
        }

        #endregion PUBLIC PROPERTIES FOR THE ENGINE PLUGIN
        
        public StepController StepController
        {
            get => _stepController;
            internal set => _stepController = value;
        }

        /// <summary>
        /// Exposes the invoker passed to the constructor to internal code.
        /// </summary>
        internal Action<Action> SynchronousInvoker => _synchronousInvoker;

        internal Action<double, double> MeasurementCallback
        {
            get => _weightUpdaterMethod;
            set => _weightUpdaterMethod = value;
        }

        /// <summary>
        /// Open band of half the range on either side of DesiredRPM, halved with integer division.
        /// With DesiredRPM 2000 and range 300 the band is 1850 &lt; RPM &lt; 2150, so 1850 and 2150
        /// themselves fail. A range of 301 also halves to 150.
        /// </summary>
        protected virtual bool WithinRPMRange => 
            CurrentRPM > Config.DesiredRPM - Config.DesiredRPMRange / 2 &&
                   CurrentRPM < Config.DesiredRPM + Config.DesiredRPMRange / 2;

        #region IBalanceAnalyser INTERFACE IMPLEMENTATION

        public abstract bool HasPrintData { get; }

        public abstract bool PrintingSupported { get; }

        public abstract IBalancingPrintResult PrintResult { get; }
        protected IWeightPlacement WeightPlacement
        {
            get => _weightPlacement;
            private set => _weightPlacement = value;
        }

        public void Reset()
        {
            StepController.Reset();
        }

        public abstract void SetupDevice(Velbebex.Devices.IConverter converter);

        #endregion IBalanceAnalyser INTERFACE IMPLEMENTATION


        # region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Controller first unsubscribes and stops it under the lock. Only then is
                // the old instance disposed, so no further data events reach this object.
                var controller = Controller;
                Controller = null;
                controller.Dispose();
            }
        }
        #endregion Dispose

        #region Methodes


        /// <summary>
        /// Called under _lockObj after the signal properties and refresh actions have run.
        /// vibration2 reaches only this method and is not stored in any property.
        /// </summary>
        protected abstract void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe);

        
        /// <summary>
        /// Does nothing here, so VibrationSignalValid changes only through overrides, its internal
        /// setter or a disconnect.
        /// </summary>
        protected virtual void ValidateVibration(SignalF vibrationSignal)
        {
        }

        protected virtual void ValidateStrobe(SignalF optoSignal)
        {
            // In the base behaviour, the strobe counts as valid when a square wave is detected in
            // it.
            StrobeSignalValid = _yolo.IsSquareWavePresent(optoSignal);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means that a handler removed between the null check and
            // the call cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed != null)
                _synchronousInvoker(() => changed(this, new ComponentModer.PropertyChangedEventArgs(propertyName)));
        }

        private void DefaultRefresh()
        {
            // && binds tighter than ||. So it beeps whenever the vibration signal is invalid, and
            // beeps for an invalid strobe only when the config is a strobe config.
            if (!VibrationSignalValid || !StrobeSignalValid && Config is IStrobeBalanceConfig)
                System.Media.SystemSounds.Beep.Play();
        }

        private void BaseDataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            // Each batch gets its own pool task, so batches can overlap. Only the DataReady step
            // is serialised by the lock.
            Velbebex.Common.ThreadPool.StartNew(_ =>
                {
                    VibrationSignal = vibration;
                    StrobeSignal = strobe;

                    foreach (var method in RefreshMethods)
                        method();

                    lock (_lockObj)
                    {
                        DataReady(vibration, vibration2, strobe);
                    }
                },"BaseDataReady", null);
        }
        #endregion Methodes
    }
}
