/*
 * Keeps five vibration tables, one each for wheel, front wheel, rear wheel, propshaft and engine
 * speed vibration, plus a detailed table view, and refreshes them from each analyser result set.
 * Update aggregates the FFT results of all channels into tables, empties all five, copies rows
 * into the table of matching type, and then hands the raw set to the detailed view. A vibration
 * controller, once set, drives CarImage from the drive type and the tyre sizes, and CarImage
 * changes are announced through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels
{
    public class DiagramViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Lookups by type take the first match, so a second table added with an existing type is
        /// never reached by GetVibrationTable or Update.
        /// </summary>
        private readonly List<VibrationTable> vibrationTables;
        private readonly VibrationAggregation vibrationAggregation;
        private System.Drawing.Image carImage;
        private PropertyChangedEventHandler propertyChanged;
        private VibrationController vibrationController;

        internal DiagramTableViewModel DetailedView { get; }

        public DiagramViewModel(VibrationAggregation vibrationAggregation)
        {
            this.vibrationAggregation = vibrationAggregation;
            vibrationTables = new List<VibrationTable>();
            AddTable(new VibrationTable(VibrationType.WheelVibration));
            AddTable(new VibrationTable(VibrationType.FrontWheelVibration));
            AddTable(new VibrationTable(VibrationType.RearWheelVibration));
            AddTable(new VibrationTable(VibrationType.PropshaftVibration));
            AddTable(new VibrationTable(VibrationType.EngineSpeed));
            DetailedView = new DiagramTableViewModel(vibrationAggregation);
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: the handler is combined with the current list and published by
            // compare-exchange, and the loop retries if another thread changed the field in
            // between, so concurrent subscriptions are not lost.
            add
            {
                var effectiveSubscriptionPublished = propertyChanged;
                PropertyChangedEventHandler priorValue;
                do
                {
                    priorValue = effectiveSubscriptionPublished;
                    var subscriptionWithNewDelegate =
                        (PropertyChangedEventHandler) Delegate.Combine(priorValue, value);
                    effectiveSubscriptionPublished =
                        Interlocked.CompareExchange(ref propertyChanged,
                                                    subscriptionWithNewDelegate,
                                                    priorValue);
                }
                while (!ReferenceEquals(effectiveSubscriptionPublished, priorValue));
            }
            // Removal uses the same retry loop; removing a handler that is not subscribed leaves
            // the list as it was.
            remove
            {
                var effectiveSubscriptionPublished = propertyChanged;
                PropertyChangedEventHandler priorValue;
                do
                {
                    priorValue = effectiveSubscriptionPublished;
                    var subscriptionWithNewDelegate =
                        (PropertyChangedEventHandler) Delegate.Remove(
                            priorValue,
                            value);
                    effectiveSubscriptionPublished =
                        Interlocked.CompareExchange(ref propertyChanged,
                                                    subscriptionWithNewDelegate,
                                                    priorValue);
                }
                while (!ReferenceEquals(effectiveSubscriptionPublished, priorValue));
            }
        }

        public System.Drawing.Image CarImage
        {
            get => carImage;

            set
            {
                // The reference comparison skips the notification when the same image object is
                // assigned again, for example when the controller changes but the drive type and
                // tyre state stay the same.
                if (ReferenceEquals(value, carImage))
                {
                    return;
                }

                carImage = value;
                OnPropertyChanged("CarImage");
            }
        }

        public IEnumerable<VibrationType> GetTableVibrationTypes()
        {
            return vibrationTables.Select(x => x.VibrationType);
        }

        public void AddTable(VibrationTable table)
        {
            vibrationTables.Add(table);
        }

        /// <summary>
        /// First throws InvalidOperationException when no table has the requested type.
        /// </summary>
        public VibrationTable GetVibrationTable(VibrationType vibrationType)
        {
            return vibrationTables.First(x => x.VibrationType == vibrationType);
        }

        /// <summary>
        /// Rows are rebuilt from scratch on every call, so the tables show only the latest result
        /// set.
        /// </summary>
        public void Update(VibrationAnalyserAllChannelResults resultsSet)
        {
            var sortedVibrationResults = GetVibrationResults(resultsSet);
            UpdateTableRows(sortedVibrationResults);
            DetailedView.Update(resultsSet);
        }

        public void SetVibrationController(VibrationController vibrationController)
        {
            SetVibrationControllerInternal(vibrationController);
        }

        public void ShowDetailedView(VibrationType vibrationType)
        {
            DetailedView.SelectVibrationType(vibrationType);
        }

        public void SetVibrationSettings(IVibrationSettings vibrationSettings)
        {
            DetailedView.SetVibrationSettings(vibrationSettings);
        }

        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void SetVibrationControllerInternal(VibrationController controller)
        {
            // Detaches from the previous controller first, so only the newest controller changes
            // the image; a null controller throws on the subscription line.
            if (vibrationController != null)
            {
                vibrationController.Changed -= VibrationControllerOnChanged;
            }

            vibrationController = controller;
            vibrationController.Changed += VibrationControllerOnChanged;
        }

        private void VibrationControllerOnChanged(object sender, EventArgs e)
        {
            // Picks one of six images. The drive type chooses FWD, RWD or AWD artwork, with
            // four-wheel and all-wheel drive sharing the AWD pair, and equal front and rear
            // circumference chooses the plain icon over the front-and-rear tyre variant. For
            // example, rear-wheel drive with differing tyre sizes gives
            // DiagramRwdTyreFrontAndRear, and any other drive type throws.
            var driveType = vibrationController.Powertrain.Transmission.DriveType;
            bool state = vibrationController.FrontAndRearWheelsHaveSameCircumference;

            switch (driveType)
            {
                case TransmissionDriveType.FrontWheelDrive:
                    if (state)
                        CarImage = Resources.DiagramFwdIcon;
                    else
                        CarImage = Resources.DiagramFwdTyreFrontAndRear;
                    break;

                case TransmissionDriveType.RearWheelDrive:
                    if (state)
                        CarImage = Resources.DiagramRwdIcon;
                    else
                        CarImage = Resources.DiagramRwdTyreFrontAndRear;
                    break;

                case TransmissionDriveType.FourWheelDrive:
                case TransmissionDriveType.AllWheelDrive:
                    if (state)
                        CarImage = Resources.DiagramAwdIcon;
                    else
                        CarImage = Resources.DiagramAwdTyreFrontAndRear;
                    break;

                default:
                    throw new ArgumentOutOfRangeException($"driveType: ${driveType}");
            }
        }

        private void UpdateTableRows(IEnumerable<VibrationTable> vibrationResults)
        {
            foreach (VibrationTable table in vibrationTables)
            {
                // Every table is cleared first, so a type missing from the new results ends up
                // empty and, through its ListChanged handler, hidden.
                table.Rows.Clear();
            }

            foreach (VibrationTable vibrationTable in vibrationResults)
            {
                // Each aggregated table must match one of the five types; an unknown type makes
                // First throw, leaving earlier tables refilled and later ones empty.
                var resultTable = vibrationTables.First(x => x.VibrationType == vibrationTable.VibrationType);

                resultTable.Rows.AddRange(vibrationTable.Rows);
            }
        }

        private IEnumerable<VibrationTable> GetVibrationResults(VibrationAnalyserAllChannelResults resultsSet)
        {
            // Aggregate combines the FFT results of all channels, then CreateTables turns them
            // into fresh tables whose rows UpdateTableRows copies.
            return VibrationAggregation.CreateTables(
                VibrationAggregation.Aggregate(resultsSet.FftResultsAllChannels));
        }
    }
}
