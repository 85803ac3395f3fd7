/*
 * Wires each probe mismatch row to its view model and maps a probe match state to an image path.
 * On every data context change the row first disposes its previous subscription. For a
 * ProbeMismatchItemViewModel it then gets a new subscription from AttachMethodUp, using
 * PopupCloseEventSource and the PopupCloseEvent handler, and passes it to the view model through
 * ShouldDispose. The converter works only in the source-to-target direction.
 */
using System;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.MVVM.Base;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.ProbeMismatch
{
    /// <summary>
    /// Interaction logic for ProbeMismatchItemView.xaml
    /// </summary>
    internal sealed partial class ProbeMismatchItemView : UserControl
    {
        public ProbeMismatchItemView()
        {
            InitializeComponent();

            DataContextChanged +=
                (sender, args) =>
                {
                    // Releasing the old subscription first means each row holds at most one
                    // subscription across repeated data context changes.
                    disposeEvent?.Dispose();
                    disposeEvent = null;

                    if (args.NewValue is ProbeMismatchItemViewModel dataContext)
                    {
                        disposeEvent = dataContext.AttachMethodUp(() =>
                            dataContext.PopupCloseEventSource, PopupCloseEvent);
                        {
                            dataContext.ShouldDispose(disposeEvent);
                        }
                    }
                };
        }

        IDisposable disposeEvent;

        /// <summary>
        /// The bool argument is ignored, so any value from the source closes the popup on
        /// FoundProbeButton.
        /// </summary>
        void PopupCloseEvent(bool obj)
        {
            FoundProbeButton.ClosePopup();
        }
    }

    /// <summary>
    /// Converter to change the probe match state to an image resource path
    /// </summary>
    internal sealed class MismatchToImageResourceStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any value that is not a state yields the placeholder image, the same result
            // as OutOfRange and Absent below.
            if (!(value is Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState probeMatchState)) return "/Images/placeHolder.png";

            switch (probeMatchState)
            {
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.Found:
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.Selectable:
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.Selected:
                    {
                        return "/Images/Tick.png";
                    }
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.NotFound:
                    {
                        return "/Images/FailingTest.png";
                    }
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.OutOfRange:
                case Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState.Absent:
                    {
                        return "/Images/placeHolder.png";
                    }
                // Reached only for a ProbeMatchItemState value outside the named cases, such as an
                // integer cast to the enum.
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only image paths flow out, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
