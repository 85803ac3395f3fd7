/*
 * Code-behind that attaches to a ConnectDetectViewModel when one becomes the DataContext and sends
 * it a height-based ratio once the view loads. It also sizes the channel-status grid to suit the
 * view's shape. When the view model signals that it is disposing, the notification is moved onto
 * the main scheduler. The view then detaches its handlers and disposes its subscriptions.
 */
using System;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace GarraRio.Wpf.ConnectDetect
{
    /// <summary>
    /// Interaction logic for ConnectDetectView.xaml
    /// </summary>
    internal sealed partial class ConnectDetectView : UserControl
    {
        private ConnectDetectViewModel m_viewModel;

        /// <summary>
        /// Resolved from the IoC container by a key read from the string vault; its MainScheduler
        /// carries the disposal notification to the UI thread.
        /// </summary>
        private readonly ISynchronizer m_synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(ConverterSupport.StringVault.GetString(54252));

        private readonly CompositeDisposable m_disposable = new CompositeDisposable();

        public ConnectDetectView()
        {
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including null, is ignored and leaves the earlier view model
            // in place.
            if (!(e.NewValue is ConnectDetectViewModel vm))
                return;

            m_viewModel = vm;

            this.Loaded += LoadedHandler;

            // Added to m_disposable, so this subscription ends when IoCDisposeThis disposes the
            // composite.
            m_disposable.Add(m_viewModel.WhenDisposing.ObserveOn(m_synchronizer.MainScheduler).Subscribe(_ => IoCDisposeThis()));
        }

        private void IoCDisposeThis()
        {
            this.DataContextChanged -= OnDataContextChanged;
            this.Loaded -= LoadedHandler;
            m_disposable.Dispose();
        }

        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            UpdateRatio();
        }

        private void UpdateRatio()
        {
            // For example, an ActualHeight of 400 gives 0.2; a height of zero would give positive
            // infinity.
            var ratio = 80.0 / ActualHeight;

            m_viewModel.RatioChangeRequest.Execute(ratio);
        }

        private void SetStatusesItemControlSize(object sender, SizeChangedEventArgs e)
        {
            // A square view counts as landscape, so all channels share one row; a taller view
            // stacks them in one column.
            var viewPortIsMoreLandscapeThanPortrait = ActualHeight <= ActualWidth;

            var grid = ConverterSupport.VisualTreeSearch.FindDescendantOfType<UniformGrid>(StatusesItemControl);
            if (!viewPortIsMoreLandscapeThanPortrait)
            {
                grid.Rows = m_viewModel.ChannelStatuses.Count;
                grid.Columns = 1;
                return;
            }
            grid.Columns = m_viewModel.ChannelStatuses.Count;
            grid.Rows = 1;
        }
    }
}
