/*
 * Hosts a print preview and printing dialog for a PrintCallerViewModel. It lists the local and
 * connected print queues, keeps a System.Drawing PrinterSettings in step with the chosen queue and
 * orientation, and derives the page size and draw area that it hands to the view model. The view
 * model fills PrintOut; once its count reaches PageCount, the view rebuilds a FixedDocument for
 * the viewer, and Print sends that document's paginator to a PrintDialog built from the same
 * settings. Work starts when a PrintCallerViewModel arrives as DataContext, and the printer list
 * is filled on Loaded. Handlers and queue disposals collected in one CompositeDisposable are
 * released on Unloaded or when the view model signals disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using ConverterSupport;
using JetBrains.Annotations;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Printing;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.MVVM.Base;
using IoC = Velbebex.MVVM.IoC.VelbebexIoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;
using Binding = System.Windows.Data.Binding;
using Disposable = System.Reactive.Disposables.Disposable;
using Size = System.Windows.Size;
using SizeF = Velbebex.Common.Types.Drawing.SizeF;

namespace GarraRio.Wpf.Dialogs.Printing
{
	/// <summary>
	/// Interaction logic for PrintCallerView.xaml
	/// </summary>
	internal sealed partial class PrintCallerView : UserControl, IDisposable
	{
		/// <summary>
		/// Resolved from the container; supplies the main scheduler and the background and
		/// main-thread invocation used below.
		/// </summary>
		private readonly ISynchronizer _synchronizer;
		private readonly Localizer _localizer;
		private PrintCallerViewModel _viewModel;
		/// <summary>
		/// Collects event unsubscriptions, view model subscriptions and print queue disposals so
		/// that one Dispose call releases them all.
		/// </summary>
		private readonly CompositeDisposable _disposable;
		/// <summary>
		/// Working copy of the chosen printer's settings; orientation and paper size read from here
		/// feed both the preview geometry and the print ticket.
		/// </summary>
		private readonly PrinterSettings _printerSettings;
		/// <summary>
		/// Set while the driver properties dialog is being shown, so a second request during that
		/// time returns at once.
		/// </summary>
		private bool _dialogOpen;
		/// <summary>
		/// Names of printers that have already passed the availability probe, so later selections
		/// skip the blocking check; cleared whenever the printer list is rebuilt.
		/// </summary>
		private readonly IList<String> _printerOkAlreadyShown;
		/// <summary>
		/// Replaced with a fresh document each time the full set of print-out pages has arrived.
		/// </summary>
		public FixedDocument PreviewDocument;
		private readonly ObservableCollection<PrintQueue> _printers;

		#region Private methods

		[DllImport("gdi32.dll")]
		private static extern Int32 GetDeviceCaps(IntPtr hdc, Int32 nIndex);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		private static extern Boolean GlobalUnlock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		private static extern Boolean GlobalFree(IntPtr hMem);

		[DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		private static extern Int32 DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] String pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, Int32 fMode);

		/// <summary>
		/// Dependencies are resolved and collections created before InitializeComponent, and Setup
		/// runs afterwards because it uses the Viewer and btnPrint elements created by the markup.
		/// </summary>
		public PrintCallerView()
		{
			_synchronizer = IoC.Default.Resolve<ISynchronizer>();
			_localizer = IoC.Default.Resolve<Localizer>();
			_disposable = new CompositeDisposable();
			_printerSettings = new PrinterSettings();
			_dialogOpen = false;
			_printerOkAlreadyShown = new List<String>();
			_printers = new ObservableCollection<PrintQueue>();

			InitializeComponent();
			Setup();
		}

		private void Setup()
		{
			// Sizes the grid from the main window's current size once, since SizeChanged only
			// reports later changes.
			UpdateSize();

			DataContextChanged += OnDataContextChanged;

			// The unsubscription is registered with the composite so that disposing the composite
			// detaches the handler.
			_disposable.Add(Disposable.Create(() => DataContextChanged -= OnDataContextChanged));

			var mainWindow = Application.Current?.MainWindow;
			_disposable.Add(Disposable.Create(() => mainWindow.SizeChanged -= OnMainWindowSizeChanged));
			mainWindow.SizeChanged += OnMainWindowSizeChanged;

			btnPrint.LabelResourceId = "Print";
		}

		private void UpdateSize()
		{
			var width = Application.Current?.MainWindow?.ActualWidth ?? 0;
			var height = Application.Current?.MainWindow?.ActualHeight ?? 0;
			UpdateSize(new Size(width, height));
		}

		private void OnMainWindowSizeChanged(Object sender, SizeChangedEventArgs e)
		{
			UpdateSize(e.NewSize);
		}

		private void UpdateSize(Size newSize)
		{
			// The grid takes 90% of each window dimension; for example, a 1600 by 900 window gives
			// a GridWidth of 1440 and a GridHeight of 810.
			GridWidth = (int)(newSize.Width * 0.9);
			Viewer.FitToMaxPagesAcross(Viewer.MaxPagesAcross);
			GridHeight = (int)(newSize.Height * 0.9);
		}

		private void OnDataContextChanged([NotNull] Object sender, [NotNull] DependencyPropertyChangedEventArgs e)
		{
			// Any DataContext that is not a PrintCallerViewModel is ignored, so the view stays
			// unwired until one arrives.
			if (!(e.NewValue is PrintCallerViewModel viewModel)) return;
			_viewModel = viewModel;

			_viewModel.PrintOut.CollectionChanged += PrintOutCollectionChanged;
			// Registers SetPaperOrientation against the view model's IsLandscape through
			// AttachMethodUp, and keeps the returned subscription in the composite.
			_disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsLandscape, SetPaperOrientation));
			_disposable.Add(Disposable.Create(() => _viewModel.PrintOut.CollectionChanged -= PrintOutCollectionChanged));
			// When the view model signals it is disposing, the view disposes itself on the main
			// scheduler, because it touches UI elements.
			_disposable.Add(_viewModel.WhenDisposing.ObserveOn(_synchronizer.MainScheduler)
				.Subscribe((d) => Dispose()));

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			SetupHeader();
			SetupFooter();

			// Runs only after the header and footer commands have been executed, so the view model
			// invalidates with those components in place.
			_viewModel.Invalidate();
		}

		public ObservableCollection<PrintQueue> Printers => _printers;

		/// <summary>
		/// Callback for the SelectedPrinter dependency property; a new PrintQueue value is
		/// forwarded by its full name to UpdatePrinter, and a null value is ignored.
		/// </summary>
		static void OnSelectedPrinterUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is PrintCallerView window)) return;
			if (!(e.NewValue is PrintQueue printQueue)) return;
			window.UpdatePrinter(printQueue.FullName);
		}

		public PrintQueue SelectedPrinter
		{
			get => (PrintQueue)GetValue(SelectedPrinterProperty);
			set => SetValue(SelectedPrinterProperty, value);
		}

		public int GridWidth
		{
			get => (int)GetValue(GridWidthProperty);
			set => SetValue(GridWidthProperty, value);
		}

		public int GridHeight
		{
			get => (int)GetValue(GridHeightProperty);
			set => SetValue(GridHeightProperty, value);
		}

		public static DependencyProperty SelectedPrinterProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.SelectedPrinter), typeof(PrintQueue), typeof(PrintCallerView), new FrameworkPropertyMetadata(OnSelectedPrinterUpdated));
		public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.GridWidth), typeof(int), typeof(PrintCallerView), new PropertyMetadata(0));
		public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<PrintCallerView>(x => x.GridHeight), typeof(int), typeof(PrintCallerView), new PropertyMetadata(0));

		private void OnLoaded([NotNull] Object sender, [NotNull] RoutedEventArgs e)
		{
			UpdatePrinters();
		}

		/// <summary>
		/// Rebuilds the printer list from scratch. Old queues are disposed, the availability cache
		/// is cleared, and local and connected queues are added sorted by name. If the default
		/// queue's name is in the list, that entry is then selected.
		/// </summary>
		private void UpdatePrinters()
		{
			foreach (var printer in Printers)
			{
				printer.Dispose();
			}

			Printers.Clear();
			_printerOkAlreadyShown.Clear();

			using var server = new PrintServer();
			var printQueues = server.GetPrintQueues(new[]
			{
				EnumeratedPrintQueueTypes.Local,
				EnumeratedPrintQueueTypes.Connections,
			});

			foreach (var printQueue in printQueues.OrderBy(p => p.Name))
			{
				Printers.Add(printQueue);
				// Each queue's disposal is also registered in the composite, so queues still held
				// at unload time are released with the composite.
				_disposable.Add(Disposable.Create(() => printQueue.Dispose()));
			}

			if (Printers.Count <= 0) return;

			var names = Printers.Select(p => p.Name).ToList();
			var defaultIndex = names.IndexOf(LocalPrintServer.GetDefaultPrintQueue().Name);
			if (defaultIndex < 0) return;

			PrinterSelection.SelectedIndex = defaultIndex;
			PrinterSelection.ScrollIntoView(PrinterSelection.SelectedItem);
			// Called explicitly so the printer settings follow the selected queue, using its full
			// name.
			UpdatePrinter(SelectedPrinter?.FullName);
		}

		private void SetupHeader()
		{
			var headerComponentVelbebexText = IoC.Default.Resolve<IImageFactory>().FromResourceId("GarraRio");
			IImage headerComponentVelbebexLogo = IoC.Default.Resolve<IImageFactory>().FromResourceId("velbebex_logo_with_tagline");

			_viewModel.SetHeader.Execute(new PrintHeaderComponents(headerComponentVelbebexLogo, headerComponentVelbebexText));
		}

		private void SetupFooter()
		{
			var footerComponentVelbebexLogo = _localizer.GetObject("velbebex_logo") as string;
			var footerComponentPicotechCouk = _localizer.GetObject("ComVelbebexTechnologyCouk") as string;
			var footerComponentCalibrationText = _localizer.GetObject("CalibrationDateText") as string;
			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// The executing assembly's version is inserted into the localized PrintFooterPlatform1
			// format string.
			var footerComponentPlatform1 = String.Format(_localizer.GetString("PrintFooterPlatform1"), assembly.GetName().Version);
			// Device serial and variant are joined by a tab character.
			var footerComponentPlatform2 = _viewModel.DeviceSerial + "\t" + _viewModel.DeviceVariant;

			var footerComponents = new PrintFooterComponents(
				_viewModel.Timestamp,
				footerComponentVelbebexLogo,
				footerComponentPicotechCouk,
				footerComponentCalibrationText,
				footerComponentPlatform1,
				footerComponentPlatform2);

			_viewModel.SetFooter.Execute(footerComponents);
		}

		/// <summary>
		/// Disposing the composite here also disposes every queue registered in UpdatePrinters and
		/// removes the handlers registered in Setup and OnDataContextChanged.
		/// </summary>
		private void OnUnloaded([NotNull] Object sender, [NotNull] RoutedEventArgs e)
		{
			_disposable.Dispose();
			Unloaded -= OnUnloaded;
			_viewModel.PrintOut.CollectionChanged -= PrintOutCollectionChanged;
		}

		/// <summary>
		/// Builds a dialog for the selected queue whose ticket copies orientation and paper size
		/// from _printerSettings, requests borderless output and sets the scaling factor to 100.
		/// </summary>
		private PrintDialog GetPrintDialog()
		{
			return new PrintDialog()
			{
				PrintQueue = SelectedPrinter,
				PrintTicket =
				{
					PageOrientation = _printerSettings.DefaultPageSettings.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait,
					PageMediaSize = PaperSizeMapper.ToPageMediaSize(_printerSettings.DefaultPageSettings.PaperSize),
					PageBorderless = PageBorderless.Borderless,
					PageScalingFactor = 100
				}
			};
		}

		/// <summary>
		/// Does nothing while the printer settings are invalid. The paginator's page size is set to
		/// the computed draw area scaled by 2, the same factor UpdatePageSize applies for the view
		/// model. After printing, the view model's Cancel command runs.
		/// </summary>
		private void Print([NotNull] Object sender, [NotNull] RoutedEventArgs e)
		{
			if (!_printerSettings.IsValid) return;
			var dialog = GetPrintDialog();

			var pageSize = GetPageSize();
			var pageImageableArea = dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket).PageImageableArea;
			var drawArea = CalculateDrawingArea(pageImageableArea, pageSize);

			Viewer.Document.DocumentPaginator.PageSize = drawArea.Scale(2).Size;

			dialog.PrintDocument(Viewer.Document.DocumentPaginator, "Print Dialog Caller");

			Cancel();
		}

		private void Cancel()
		{
			_viewModel.Cancel.Execute(null);
		}

		/// <summary>
		/// An unchanged name returns at once. If the probe fails, the named queue is removed from
		/// the list and the selection is set back to the previous printer. That reselection
		/// re-enters here through the property callback and stops at the equality check. On success
		/// the settings take the new name and the orientation and page geometry are recomputed.
		/// </summary>
		private void UpdatePrinter([CanBeNull] String printerName)
		{
			var currentPrinterName = _printerSettings.PrinterName;
			if (currentPrinterName.Equals(printerName)) return;

			if (!IsPrinterAvailable(printerName))
			{
				var oldPrinter = Printers.FirstOrDefault(p => p.FullName.Equals(currentPrinterName));
				var newPrinter = Printers.FirstOrDefault(p => p.FullName.Equals(printerName));
				if (newPrinter != null) Printers.Remove(newPrinter);

				if (oldPrinter != null && !oldPrinter.Equals(newPrinter))
				{
					SelectedPrinter = oldPrinter;
				}
				return;
			}

			_printerSettings.PrinterName = printerName;
			SetPaperOrientation(_printerSettings.DefaultPageSettings.Landscape);
		}

		/// <summary>
		/// A cached name returns true without probing. Otherwise the printer's DEVMODE handle is
		/// fetched on a background thread while this thread waits up to 5000 ms. A timeout or a
		/// zero handle yields false; a nonzero handle is freed, and the name is cached and reported
		/// as available.
		/// </summary>
		private Boolean IsPrinterAvailable(String printerName)
		{
			if (_printerOkAlreadyShown.Contains(printerName)) return true;
			var printerWithSettings = new PrinterSettings()
			{
				PrinterName = printerName
			};

			var tcs = new TaskCompletionSource<Boolean>();
			_synchronizer.InvokeInBackground(() =>
			{
				var hdevmode = printerWithSettings.GetHdevmode();
				if (hdevmode.Equals(IntPtr.Zero))
				{
					tcs.SetResult(false);
					return;
				}
				GlobalFree(hdevmode);
				tcs.SetResult(true);
			});

			tcs.Task.Wait(5000);

			if (tcs.Task.IsCompleted && tcs.Task.Result)
			{
				_printerOkAlreadyShown.Add(printerName);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The view model's orientation command runs only when its IsLandscape differs from the
		/// requested value, which stops the IsLandscape registration from re-entering more than
		/// once. The page geometry is recomputed in every case.
		/// </summary>
		private void SetPaperOrientation(Boolean isLandscape)
		{
			_printerSettings.DefaultPageSettings.Landscape = isLandscape;
			if (_viewModel.IsLandscape != isLandscape)
			{
				if (isLandscape)
				{
					_viewModel.SetLandscape.Execute(null);
				}
				else
				{
					_viewModel.SetPortrait.Execute(null);
				}
			}
			UpdatePageSize();
		}

		/// <summary>
		/// Reads four device capability values from the measurement graphics' device context and
		/// divides each by the matching DPI. The horizontal values use DpiX and the vertical values
		/// use DpiY. The passed graphics object is disposed on return.
		/// </summary>
		private DoubleRect CalculateDrawingAreaUnits(Graphics graphics)
		{
			using (graphics)
			{
				int drawAreaXUnits;
				int drawAreaYUnits;
				int drawAreaWidthUnits;
				int drawAreaHeightUnits;

				var hdc = graphics.GetHdc();
				try
				{
					drawAreaXUnits = GetDeviceCaps(hdc, 112);
					drawAreaYUnits = GetDeviceCaps(hdc, 113);
					drawAreaWidthUnits = GetDeviceCaps(hdc, 8);
					drawAreaHeightUnits = GetDeviceCaps(hdc, 10);
				}
				finally
				{
					// Released in a finally block so the device context is handed back even if a
					// capability query throws.
					graphics.ReleaseHdc(hdc);
				}

				double dpiX = graphics.DpiX;
				double dpiY = graphics.DpiY;
				var drawAreaX = drawAreaXUnits / dpiX;
				var drawAreaY = drawAreaYUnits / dpiY;
				var drawAreaWidth = drawAreaWidthUnits / dpiX;
				var drawAreaHeight = drawAreaHeightUnits / dpiY;
				return new DoubleRect(drawAreaX, drawAreaY, drawAreaWidth, drawAreaHeight);
			}
		}

		/// <summary>
		/// Every imageable-area value is halved.
		/// </summary>
		private DoubleRect CalculateAvailableDrawAreaUnits(PageImageableArea printableArea)
		{
			var drawAreaX = printableArea.OriginWidth / 2.0;
			var drawAreaY = printableArea.OriginHeight / 2.0;
			var drawAreaWidth = printableArea.ExtentWidth / 2.0;
			var drawAreaHeight = printableArea.ExtentHeight / 2.0;
			return new DoubleRect(drawAreaX, drawAreaY, drawAreaWidth, drawAreaHeight);
		}

		/// <summary>
		/// Iterates from the end so RemoveAt does not shift entries that have not been checked yet.
		/// An area is dropped when any of its four margins is greater than 15. For example, with a
		/// width of 85, an area at X 2 and width 80 has a right margin of 3 and is kept, while one
		/// at X 20 is removed.
		/// </summary>
		private void AdjustDrawAreaForPagesCutOffPrinter(List<DoubleRect> drawAreas, Double width, Double height)
		{
			for (var i = drawAreas.Count - 1; i >= 0; i--)
			{
				var drawArea = drawAreas[i];
				var leftDifference = drawArea.X;
				var rightDifference = width - drawArea.Width - leftDifference;
				var topDifference = drawArea.Y;
				var bottomDifference = height - drawArea.Height - topDifference;

				if (leftDifference > 15 || rightDifference > 15 || topDifference > 15 || bottomDifference > 15)
				{
					drawAreas.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Takes the largest margin on each side across all areas and returns the rectangle inside
		/// those margins. For example, on an 85 by 110 page, areas (0.25, 0.25, 84.5, 109.5) and
		/// (1, 0.5, 83, 109) give the rectangle (1, 0.5, 83, 109).
		/// </summary>
		private DoubleRect CalculateMinimumRequiredPageSize(List<DoubleRect> drawAreas, Double width, Double height)
		{
			Double maxLeft = 0;
			Double maxTop = 0;
			Double maxRight = 0;
			Double maxBottom = 0;
			foreach (var region in drawAreas)
			{
				var left = region.X;
				var top = region.Y;
				var right = width - region.Width - left;
				var bottom = height - region.Height - top;

				maxLeft = Math.Max(maxLeft, left);
				maxTop = Math.Max(maxTop, top);
				maxRight = Math.Max(maxRight, right);
				maxBottom = Math.Max(maxBottom, bottom);
			}
			// With an empty list all margins stay 0, and the result is the whole page.
			return new DoubleRect(maxLeft, maxTop, width - maxLeft - maxRight, height - maxTop - maxBottom);
		}

		/// <summary>
		/// Combines the device-reported area with the optional imageable area and filters both with
		/// the 15-margin rule. A fixed 0.25 margin area is added afterwards, so it is never
		/// filtered out and the result never reaches closer than 0.25 to any page edge.
		/// </summary>
		private DoubleRect CalculateDrawingArea(PageImageableArea printableArea, Size pageSize)
		{
			var drawAreas = new List<DoubleRect>();
			using (var graphics = _printerSettings.CreateMeasurementGraphics())
			{
				drawAreas.Add(CalculateDrawingAreaUnits(graphics));
			}

			if (printableArea != null)
			{
				drawAreas.Add(CalculateAvailableDrawAreaUnits(printableArea));
			}

			var width = pageSize.Width;
			var height = pageSize.Height;
			AdjustDrawAreaForPagesCutOffPrinter(drawAreas, width, height);

			var marginArea = new DoubleRect(0.25, 0.25, width - 0.5, height - 0.5);
			drawAreas.Add(marginArea);

			return CalculateMinimumRequiredPageSize(drawAreas, width, height);
		}

		/// <summary>
		/// Divides the paper dimensions by 10 and swaps them in landscape. For example, a paper
		/// size of 850 by 1100 gives 85 by 110 in portrait and 110 by 85 in landscape.
		/// </summary>
		private Size GetPageSize()
		{
			if (_printerSettings.DefaultPageSettings.Landscape)
			{
				return new Size(_printerSettings.DefaultPageSettings.PaperSize.Height / 10.0, _printerSettings.DefaultPageSettings.PaperSize.Width / 10.0);
			}
			return new Size(_printerSettings.DefaultPageSettings.PaperSize.Width / 10.0, _printerSettings.DefaultPageSettings.PaperSize.Height / 10.0);
		}

		/// <summary>
		/// Pushes the page size and draw area to the view model, both scaled by 2. It does nothing
		/// while the printer settings are invalid.
		/// </summary>
		private void UpdatePageSize()
		{
			if (!_printerSettings.IsValid) return;
			var pageSize = GetPageSize();
			var printDialog = GetPrintDialog();
			var printCapabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
			var pageImageableArea = printCapabilities.PageImageableArea;
			var drawArea = CalculateDrawingArea(pageImageableArea, pageSize);
			_viewModel.PageSize = new SizeF((Single)(pageSize.Width * 2), (Single)(pageSize.Height * 2));
			_viewModel.DrawArea = drawArea.Scale(2).ToRectangleF();
		}

		private void ShowPrinterProperties(object sender, RoutedEventArgs e)
		{
			ShowPrinterPropertiesDialog();
		}

		/// <summary>
		/// The flag guards against reentry. The DEVMODE handle is fetched in the background with a
		/// 5000 ms limit, and on timeout the method clears the flag and returns without reapplying
		/// the orientation. The first DocumentProperties call's result sets the size of the output
		/// buffer, and the second call fills that buffer. The result is applied to both the printer
		/// settings and the page settings before both buffers are freed.
		/// </summary>
		private void ShowPrinterPropertiesDialog()
		{
			if (_dialogOpen || !_printerSettings.IsValid) return;

			_dialogOpen = true;
			if (Application.Current?.MainWindow != null)
			{
				nint windowsHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

				var tcs = new TaskCompletionSource<IntPtr>();
				_synchronizer.InvokeInBackground(() =>
				{
					tcs.SetResult(_printerSettings.GetHdevmode());
				});
				tcs.Task.Wait(5000);
				if (!tcs.Task.IsCompleted)
				{
					_dialogOpen = false;
					return;
				}
				var hdevmode = tcs.Task.Result;
				var devModeInput = GlobalLock(hdevmode);

				nint devModeSize = DocumentProperties(windowsHandle, IntPtr.Zero, _printerSettings.PrinterName, IntPtr.Zero, devModeInput, 0);
				nint devModeOutput = Marshal.AllocHGlobal(devModeSize);

				DocumentProperties(windowsHandle, IntPtr.Zero, _printerSettings.PrinterName, devModeOutput, devModeInput, 14);

				GlobalUnlock(hdevmode);
				_printerSettings.SetHdevmode(devModeOutput);
				_printerSettings.DefaultPageSettings.SetHdevmode(devModeOutput);
				GlobalFree(hdevmode);
				Marshal.FreeHGlobal(devModeOutput);
			}
			// Re-reads orientation from the page settings, which the properties dialog may have
			// changed, so the view model and page geometry follow it.
			SetPaperOrientation(_printerSettings.DefaultPageSettings.Landscape);
			_dialogOpen = false;
		}

		#endregion

		private void PrintOutCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			// The preview is rebuilt only when PrintOut holds exactly PageCount items, so
			// intermediate collection changes are ignored.
			if (_viewModel.PrintOut.Count != _viewModel.PageCount) return;

			_synchronizer.InvokeOnMainThread(() =>
			{
				// A new document replaces the viewer's content each time, so pages from an earlier
				// rebuild are not carried over.
				PreviewDocument = new FixedDocument();
				Viewer.Document = PreviewDocument;

				foreach (var vm in _viewModel.PrintOut)
				{
					var vw = new PrintOutView(vm);
					// Content and bleed boxes both take the view's content size, and the page
					// takes the view's page size.
					var page = new FixedPage
					{
						ContentBox = vw.ContentSize,
						BleedBox = vw.ContentSize,
						Width = vw.PageSize.Width,
						Height = vw.PageSize.Height
					};

					var grid = new Grid();
					grid.Children.Add(vw);

					var boundWidthBinding = new Binding("GridWidth") { Source = page };
					grid.SetBinding(FrameworkElement.WidthProperty, boundWidthBinding);

					var boundHeightBinding = new Binding("GridHeight") { Source = page };
					grid.SetBinding(FrameworkElement.HeightProperty, boundHeightBinding);

					page.Children.Add(grid);

					var pageContent = new PageContent();
					((IAddChild)pageContent).AddChild(page);
					PreviewDocument.Pages.Add(pageContent);

					Viewer.FitToHeight();
				}
			});
		}

		/// <summary>
		/// Returns at once once the composite is disposed, whether that happened here or in
		/// OnUnloaded. Otherwise it detaches the PrintOut handler, disposes the view model, the
		/// composite and the listed queues, and removes its own event handlers.
		/// </summary>
		public void Dispose()
		{
			if (_disposable.IsDisposed) return;

			_viewModel.PrintOut.CollectionChanged -= PrintOutCollectionChanged;
			_viewModel?.Dispose();
			_disposable.Dispose();

			if (Printers != null)
			{
				foreach (var printer in Printers)
				{
					printer.Dispose();
				}
			}

			Loaded -= OnLoaded;
			Unloaded -= OnUnloaded;
			DataContextChanged -= OnDataContextChanged;

			var mainWindow = Application.Current?.MainWindow;
			mainWindow.SizeChanged -= OnMainWindowSizeChanged;
		}
	}
}
