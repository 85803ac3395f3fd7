/*
 * Code-behind for a view that keeps two bindable integer sizes, GridWidth and GridHeight,
 * proportional to the application's main window. The constructor computes them from the window's
 * current size and then recomputes them on every SizeChanged of that window. When the DataContext
 * becomes a VehicleDetailsViewModel, the view subscribes to its WhenDisposing stream. The first
 * notification is observed on the main scheduler and removes all subscriptions and event handlers
 * at once.
 */
using Velbebex.ViewModels.VehicleDetails;
using ConverterSupport;
using System;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using NorleFen.Analysis;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using NorleFen.Localisation;
using Velbebex.MVVM.WPF.Threading;
using Velbebex.ViewModels;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for VehicleDetailsView.xaml
    /// </summary>
    internal sealed partial class VehicleDetailsView
    {
        /// <summary>
        ///     Int dependency property setter/getter
        /// </summary>
        public int GridHeight
        {
            get => (int)GetValue(GridHeightProperty);
            set => SetValue(GridHeightProperty, value);
        }

        /// <summary>
        ///     Int dependency property setter/getter
        /// </summary>
        public int GridWidth
        {
            get => (int)GetValue(GridWidthProperty);
            set => SetValue(GridWidthProperty, value);
        }
        
        /// <summary>
        /// Holds the last VehicleDetailsViewModel seen as DataContext; a DataContext of any other
        /// type leaves it unchanged.
        /// </summary>
        private VehicleDetailsViewModel _vehicleDetailsViewModel;
        /// <summary>
        /// Holds every WhenDisposing subscription; once disposed, its IsDisposed state also marks
        /// that teardown has already happened.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private readonly ISynchronizer Synchronizer;

        /// <summary>
        ///     Dependency Property used for binding 
        /// </summary>
        public static readonly DependencyProperty GridHeightProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VehicleDetailsView>(propertyExpression: instance => instance.GridHeight), typeof(int), typeof(VehicleDetailsView), new PropertyMetadata(default(int)));

        /// <summary>
        ///     Dependency Property used for binding 
        /// </summary>
        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VehicleDetailsView>(propertyExpression: instance => instance.GridWidth), typeof(int), typeof(VehicleDetailsView), new PropertyMetadata(default(int)));

        public VehicleDetailsView()
        {
            // Resolved from the container; its MainScheduler is where disposal notifications are
            // observed.
            Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            this.InitializeComponent();
            
            // set initial grid size
            InitializeGridSize();

            this.DataContextChanged += OnDataContextChanged;

            // add event listener to resize
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null)
            {
                // Without a main window at construction, the view never tracks resizes and keeps
                // its initial size.
                mainWindow.SizeChanged += OnMainWindowSizeChanged;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // store reference to vehicle context
            if (e.NewValue is VehicleDetailsViewModel vehicleDetailsViewModel)
            {
                _vehicleDetailsViewModel = vehicleDetailsViewModel;

                // Each new view model adds another subscription, and none is removed until
                // OnDisposing disposes them all together.
                _disposables.Add(_vehicleDetailsViewModel
                    .WhenDisposing
                    .ObserveOn(Synchronizer.MainScheduler)
                    .Subscribe(onNext: _ => OnDisposing()));
            }
        }
        private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateGridSize(e.NewSize);
        }

        private void InitializeGridSize()
        {
            // set initial size
            var mainWindowWidth = Application.Current?.MainWindow?.ActualWidth ?? default(double);
            // With no application or main window, both values fall back to 0, so the size passed
            // on is 0 by 0.
            var mainWindowHeight = Application.Current?.MainWindow?.ActualHeight ?? default(double);

            // set initial size
            UpdateGridSize(new Size(mainWindowWidth, mainWindowHeight));
        }

        private void UpdateGridSize(Size newSize)
        {
            // set grid size. Relative so on resize of the main window, the light box is resized correctly
            GridWidth = (int) (newSize.Width * IntLookup.bqz(18));
            // Each dimension is the window size times a factor from IntLookup.bqz, and the int
            // cast drops the fraction, so a product of 412.8 becomes 412.
            GridHeight = (int) (newSize.Height * IntLookup.bqz(12));
        }
    
        private void OnDisposing()
        {
            // The guard turns later notifications into no-ops, so handlers are detached at most
            // once.
            if (_disposables.IsDisposed == false)
            {
                // unsubscribe from the light box disposing subscription
                _disposables.Dispose();

                // unsubscribe from data context changes
                this.DataContextChanged -= OnDataContextChanged;
                
                // unsubscribe from the window event
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow != null)
                {
                    // Detaches from whichever window is the main window now, which is the window
                    // subscribed to in the constructor only if it has not changed.
                    mainWindow.SizeChanged -= OnMainWindowSizeChanged;
                }
            }
        }
    }
}
