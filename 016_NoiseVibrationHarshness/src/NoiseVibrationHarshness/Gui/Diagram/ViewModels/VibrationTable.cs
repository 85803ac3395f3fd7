/*
 * Holds the rows for one vibration type and derives IsVisible from them: a ListChanged handler
 * sets it to whether any row exists, and the setter raises PropertyChanged only on a real change.
 * A bound view therefore hides a table when its rows are cleared and shows it again when rows come
 * back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels
{
    public class VibrationTable : INotifyPropertyChanged
    {
        private bool isVisible;
        private PropertyChangedEventHandler propertyChanged;
        private readonly VibrationType vibrationType;
        private readonly BindingList<VibrationRow> rows;

        public VibrationTable(VibrationType vibrationType)
        {
            this.vibrationType = vibrationType;
            rows = new BindingList<VibrationRow>();
            // This subscription makes visibility follow the rows; for example, Clear raises
            // ListChanged with no rows left, so IsVisible flips to false.
            Rows.ListChanged += RowsOnListChanged;
        }

        public VibrationTable(VibrationType vibrationType, IEnumerable<VibrationRow> rows)
        {
            this.vibrationType = vibrationType;
            // This constructor attaches no ListChanged handler, so IsVisible stays false whatever
            // rows are added here or later.
            this.rows = new BindingList<VibrationRow>();
            foreach (var row in rows)
            {
                Rows.Add(row);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // A compare-exchange loop publishes the combined delegate and retries when another
            // thread replaced the field between the read and the exchange.
            add
            {
                var effectiveSubscriptionPublished = propertyChanged;
                PropertyChangedEventHandler priorValue;
                do
                {
                    priorValue = effectiveSubscriptionPublished;
                    var subscriptionWithNewDelegate =
                        (PropertyChangedEventHandler) System.Delegate.Combine(priorValue, value);
                    effectiveSubscriptionPublished =
                        Interlocked.CompareExchange(ref propertyChanged,
                                                    subscriptionWithNewDelegate,
                                                    priorValue);
                }
                while (!ReferenceEquals(effectiveSubscriptionPublished, priorValue));
            }
            remove
            {
                // Removal uses the same retry loop; a handler that is not subscribed leaves the
                // field unchanged.
                var effectiveSubscriptionPublished = propertyChanged;
                PropertyChangedEventHandler priorValue;
                do
                {
                    priorValue = effectiveSubscriptionPublished;
                    var subscriptionWithNewDelegate =
                        (PropertyChangedEventHandler) System.Delegate.Remove(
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

        public VibrationType VibrationType => vibrationType;

        public BindingList<VibrationRow> Rows => rows;

        public bool IsVisible
        {
            get => isVisible;

            set
            {
                // Because of this guard, adding more rows after the first one raises no further
                // PropertyChanged.
                if (value == isVisible)
                {
                    return;
                }

                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void RowsOnListChanged(object sender, ListChangedEventArgs e)
        {
            // Adding the first row gives true and removing the last gives false; any change in
            // between sets the same value again and notifies nothing.
            if (Rows.Any())
            {
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }
    }
}
