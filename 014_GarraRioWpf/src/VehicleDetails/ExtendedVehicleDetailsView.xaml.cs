/*
 * Gives the view two sizes, GridWidth and GridHeight, each a tenth of the main window's size. They
 * are set once at construction and again on every main-window resize. When the data context
 * becomes an ExtendedVehicleDetailsViewModel, the view subscribes to that view model's disposing
 * signal on the main scheduler. When the signal arrives, it drops its subscriptions and event
 * handlers.
 */
using Velbebex.MVVM;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.VehicleDetails;
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class ExtendedVehicleDetailsView : UserControl
	{
		private ExtendedVehicleDetailsViewModel viewModel;

		private readonly CompositeDisposable subscriptions = new CompositeDisposable();

		/// <summary>
		/// Resolved once per view instance when the field is initialised, before the constructor
		/// body runs.
		/// </summary>
		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("GARRARIO");

		public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ExtendedVehicleDetailsView>(view => view.GridHeight), typeof(int), typeof(ExtendedVehicleDetailsView), new PropertyMetadata(0));

		public int GridHeight
		{
			get
			{
				return (int)GetValue(GridHeightProperty);
			}
			set
			{
				SetValue(GridHeightProperty, value);
			}
		}

		public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ExtendedVehicleDetailsView>(view => view.GridWidth), typeof(int), typeof(ExtendedVehicleDetailsView), new PropertyMetadata(0));

		public int GridWidth
		{
			get
			{
				return (int)GetValue(GridWidthProperty);
			}
			set
			{
				SetValue(GridWidthProperty, value);
			}
		}

		public ExtendedVehicleDetailsView()
		{
			InitializeComponent();
			SetWidthAndHeight();
			DataContextChanged += OnDataContextChanged;
			// This needs Application.Current.MainWindow to exist when the view is built. The
			// handler is removed only in Cleanup.
			Application.Current.MainWindow.SizeChanged += OnSizeChanged;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is ExtendedVehicleDetailsViewModel extendedVehicleDetailsViewModel)
			{
				viewModel = extendedVehicleDetailsViewModel;
				subscriptions.Add(viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(delegate
				{
					// Cleanup runs only if this view model is still the current one. A signal from
					// an earlier view model is ignored.
					if (ReferenceEquals(viewModel, extendedVehicleDetailsViewModel))
					{
						Cleanup();
					}
				}));
			}
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The handler is attached to the main window, so NewSize is the window's size, not
			// this control's.
			OnControlSizeChanged(e.NewSize);
		}

		private void SetWidthAndHeight()
		{
			double? width = Application.Current?.MainWindow?.ActualWidth;
			// With no application or main window, the width falls back to 0, so both grid sizes
			// become 0.
			double value = width.GetValueOrDefault();
			double? height = Application.Current?.MainWindow?.ActualHeight;
			double valueOrDefault = height.GetValueOrDefault();
			OnControlSizeChanged(new Size(value, valueOrDefault));
		}

		private void OnControlSizeChanged(Size size)
		{
			// For example, a 1285 by 720 window gives 128.5, truncated to 128, and 72.
			GridWidth = (int)(size.Width * 0.1);
			GridHeight = (int)(size.Height * 0.1);
		}

		private void Cleanup()
		{
			// This guard makes Cleanup take effect only once, so later disposing signals do
			// nothing.
			if (!subscriptions.IsDisposed)
			{
				subscriptions.Dispose();
				DataContextChanged -= OnDataContextChanged;
				Application.Current.MainWindow.SizeChanged -= OnSizeChanged;
			}
		}
	}
}
