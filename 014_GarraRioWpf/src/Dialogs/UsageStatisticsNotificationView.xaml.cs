using System;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using System.Reactive.Disposables;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Shows view for usage statistics notification
    /// </summary>
    internal sealed partial class UsageStatisticsNotificationView : UserControl
    {
        /// <summary>
        /// The view model
        /// </summary>
        private UsageStatisticsNotificationViewModel viewModel;

        /// <summary>
        /// The disposable container for this instance
        /// </summary>
        private readonly CompositeDisposable container;

        /// <summary>
        /// Identify if the data context has not yet been set.
        /// </summary>
        private bool isFirstDataContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsageStatisticsNotificationView" /> class.
        /// </summary>
        public UsageStatisticsNotificationView()
        {
            container = new CompositeDisposable();

            // The view can be rebound to several view models over its life, but DialogOpen is
            // raised only for the first one.
            isFirstDataContext = true;

            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Handles the DataContextChanged event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Additional arguments for the event.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Our view is be bound to the parent's data context after loading, so it may change
            if (args.NewValue is UsageStatisticsNotificationViewModel vm)
            {
                viewModel = vm;

                if (isFirstDataContext)
                {
                    isFirstDataContext = false;
                    // Marks the notice as shown exactly once, even if the data context is later
                    // replaced with another view model.
                    viewModel.DialogOpen = true;
                }

                // Each new view model adds one more subscription to the container; all of them are
                // released together when any of them is disposed.
                container.Add(viewModel.WhenDisposing.Subscribe(_ =>
                {
                    // Detaches first so a data context change raised during teardown cannot add a
                    // subscription to the already disposed container.
                    DataContextChanged -= OnDataContextChanged;

                    OnViewModelDisposing(_);
                }));
            }
        }

        /// <summary>
        /// Called when [view model disposing].
        /// </summary>
        private void OnViewModelDisposing( IDisposable disposable )
        {
            // Dispose, unlike Clear, leaves the container unusable; anything added afterwards is
            // disposed immediately.
            container.Dispose();
        }
    }
}
