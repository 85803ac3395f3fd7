/*
 * Keeps a header row aligned with a scrolling list in the probe mismatch dialog. A routed
 * ScrollChanged handler on MismatchItemList records whether the vertical scroll bar shows, sets
 * HeaderWidth from the viewport width and raises PropertyChanged for the header and four column
 * widths, so bindings re-read widths computed from Column0 to Column3. A LightboxClosingEvent
 * subscription, taken from the IoC event publisher, tears this down by disposing the subscriptions
 * and removing the scroll handler.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Velbebex.GarraRio.Reactive;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.Dialogs.ProbeMismatch
{
    /// <summary>
    /// Interaction logic for ProbeMismatchDialogView.xaml
    /// </summary>
    internal sealed partial class ProbeMismatchDialogView : UserControl, INotifyPropertyChanged
    {
        readonly IEventPublisher eventPublisher;

        public ProbeMismatchDialogView()
        {
            InitializeComponent();

            eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();

            // The callback reads the scrollChanged field when it runs, so it removes the handler
            // that is assigned further down in this constructor.
            var disposable =
                eventPublisher.GetEvent<LightboxClosingEvent>().Subscribe(
                    x =>
                    {
                        // Disposing the composite also ends this subscription, because it is added
                        // to the composite just below.
                        disposables.Dispose();

                        MismatchItemList.RemoveHandler(ScrollViewer.ScrollChangedEvent, scrollChanged);
                    });
            disposables.Add(disposable);
            
            scrollChanged = (sender, args) =>
            {
                // This might not always be a scroll viewer
                if (args.OriginalSource is ScrollViewer scrollViewer &&
                    scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    ScrollBarVisible = true;
                }
                else
                {
                    ScrollBarVisible = false;
                }

                // For example, a viewport 300 wide gives a HeaderWidth of 301, which is the
                // viewport plus the border.
                HeaderWidth = args.ViewportWidth + SizeOffset;

                // HeaderWidth's setter raises nothing, and the column widths are computed getters,
                // so these explicit notifications are what make bindings read the new values.
                OnPropertyChanged(nameof(HeaderWidth));
                OnPropertyChanged(nameof(FirstColumnWidth));
                OnPropertyChanged(nameof(SecondColumnWidth));
                OnPropertyChanged(nameof(ThirdColumnWidth));
                OnPropertyChanged(nameof(FourthColumnWidth));
            };

            MismatchItemList.AddHandler(ScrollViewer.ScrollChangedEvent, scrollChanged);

            DataContextChanged +=
                (sender, args) =>
                {
                    if (args.NewValue is ProbeMismatchDialogViewModel dataContext)
                    { 
                        viewModel = dataContext;
                    }
                };
        }

        /// <summary>
        /// The width of the list's border, which the header spans and the first column gives up.
        /// </summary>
        private const double SizeOffset = 1;

        private ProbeMismatchDialogViewModel viewModel;
        readonly CompositeDisposable disposables = new CompositeDisposable();
        private bool ScrollBarVisible;
        private readonly ScrollChangedEventHandler scrollChanged;

        /// <summary>
        /// With Column0 at 120 wide this yields 119.
        /// </summary>
        public double FirstColumnWidth => Column0.ActualWidth - SizeOffset;

        /// <summary>
        /// A visible scroll bar adds one, so a width of 80 becomes 81. Otherwise the column's
        /// actual width is used unchanged.
        /// </summary>
        public double SecondColumnWidth => Column1.ActualWidth + (ScrollBarVisible ? 1 : 0);
        public double ThirdColumnWidth => Column2.ActualWidth + (ScrollBarVisible ? 1 : 0);
        public double FourthColumnWidth => Column3.ActualWidth;
        
        double headerWidth;
        public double HeaderWidth
        {
            get => headerWidth;
            private set => headerWidth = value;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            if (PropertyChanged is null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
