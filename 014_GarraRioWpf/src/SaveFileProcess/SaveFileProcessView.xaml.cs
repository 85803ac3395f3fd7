/*
 * Sizes this control's grid to a share of the main window: 80% of its width and 85% of its height.
 * The size is set once in the constructor and again each time the main window resizes. The control
 * takes its view model from DataContext and listens for that model's disposal signal. When the
 * signal arrives, Dispose runs on the main scheduler and removes the subscription and both event
 * handlers that the constructor and OnDataContextChanged attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.SaveFileProcess;

namespace GarraRio.Wpf.SaveFileProcess
{
    /// <summary>
    /// Interaction logic for SaveFileProcessView.xaml
    /// </summary>
    internal sealed partial class SaveFileProcessView : UserControl
    {
        /// <summary>
        /// Resolved by name from the IoC container when the control is built; its MainScheduler is
        /// where Dispose is made to run.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(nameof(ISynchronizer));
        
        /// <summary>
        /// Holds the subscription to the view model's disposal signal, and its IsDisposed flag lets
        /// Dispose run its cleanup only once.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        private SaveFileProcessViewModel? viewModel;

        /// <summary>
        /// GridWidth Dependency Property.
        /// </summary>
        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register(
            nameof(GridWidth), typeof(int), typeof(SaveFileProcessView),
            new PropertyMetadata(default(int)));

        /// <summary>
        /// GridHeight Dependency Property.
        /// </summary>
        public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register(
            nameof(GridHeight), typeof(int), typeof(SaveFileProcessView),
            new PropertyMetadata(default(int)));

        /// <summary>
        /// SaveButtonPosition Dependency Property.
        /// </summary>
        public static readonly DependencyProperty SaveButtonPositionProperty =
            DependencyProperty.Register(
                nameof(SaveButtonPosition),
                typeof(int),
                typeof(SaveFileProcessView),
                new PropertyMetadata(default(int)));

        public SaveFileProcessView()
        {
            InitializeComponent();

            // Gives the grid a size before any resize event arrives; with no application or main
            // window both sizes come out as 0.
            SetPageSizeFromWindow();

            this.DataContextChanged += this.OnDataContextChanged;

            if (Application.Current?.MainWindow != null)
            {
                // Listens to the main window rather than to this control, so the grid follows the
                // window; Dispose removes the handler so the window no longer holds a reference to
                // this view.
                Application.Current.MainWindow.SizeChanged += this.OnSizeChanged;
            }
        }

        /// <summary>
        /// Takes up the save-and-send view model; the view lets go of its handlers when that view model goes.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is SaveFileProcessViewModel model)
            {
                this.viewModel = model;
                // ObserveOn moves the Dispose call onto the main scheduler, since it detaches
                // handlers from WPF objects. A DataContext of any other type leaves the current
                // model and subscription unchanged.
                this.subscriptions.Add(model.WhenDisposing.ObserveOn(this.synchronizer.MainScheduler).Subscribe(_ => this.Dispose()));
            }
        }

        private void SetPageSizeFromWindow()
        {
            var width = Application.Current?.MainWindow?.ActualWidth ?? default;
            var height = Application.Current?.MainWindow?.ActualHeight ?? default;

            SetPageSizeFromSize(new Size(width, height));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetPageSizeFromSize(e.NewSize);
        }

        private void SetPageSizeFromSize(Size size)
        {
            // The casts truncate: a 1001 by 700 window gives 800.8, so 800, by 595.
            GridWidth = (int)(size.Width * 0.80);
            GridHeight = (int)(size.Height * 0.85);
        }

        private void Dispose()
        {
            // A second call finds the subscriptions already disposed and does nothing.
            if (!this.subscriptions.IsDisposed)
            {
                this.subscriptions.Dispose();
                this.DataContextChanged -= this.OnDataContextChanged;

                // Uses the same null check as the constructor, so a missing main window is skipped
                // rather than throwing.
                if (Application.Current?.MainWindow != null)
                {
                    Application.Current.MainWindow.SizeChanged -= this.OnSizeChanged;
                }
            }
        }

        /// <summary>
        /// Gets and sets the GridWidth property.
        /// </summary>
        public int GridWidth
        {
            get { return (int)this.GetValue(GridWidthProperty); }
            set { this.SetValue(GridWidthProperty, value); }
        }

        /// <summary>
        /// Gets and sets the SaveButtonPosition property.
        /// </summary>
        public int SaveButtonPosition
        {
            get { return (int)this.GetValue(SaveButtonPositionProperty); }
            set { this.SetValue(SaveButtonPositionProperty, value); }
        }

        /// <summary>
        /// Gets and sets the GridHeight property.
        /// </summary>
        public int GridHeight
        {
            get { return (int)this.GetValue(GridHeightProperty); }
            set { this.SetValue(GridHeightProperty, value); }
        }
    }
}
