using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.DalDefinitions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Printing;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.Printing
{
    /// <summary>
    /// The print preview: a page a print-out (<see cref="PageCount"/>), each laid out inside the printer's
    /// drawing area once the view has given the page size, the drawing area and the header and footer. A new
    /// orientation, page size or area lays the pages out again.
    /// </summary>
    public sealed partial class PrintCallerViewModel : ViewModelBase
    {
        private readonly IImage _scopeView;
        private bool _isLandscape = true;
        private SizeF _pageSize;
        private RectangleF _drawArea;
        private PrintHeaderComponents _header;
        private PrintFooterComponents _footer;

        /// <param name="scopeView">The picture of the scope's view to print (the view draws it).</param>
        public PrintCallerViewModel(DeviceController controller, IImage scopeView)
        {
            _scopeView = scopeView;
            var device = controller.Device;
            DeviceSerial = device == null ? string.Empty : device.Information.Batch + "/" + device.Information.Serial;
            DeviceVariant = device == null ? string.Empty : device.Information.ProductType;
            SetLandscape = new RelayCommand(() => IsLandscape = true);
            SetPortrait = new RelayCommand(() => IsLandscape = false);
            SetHeader = new RelayCommand<object>(parameter => { _header = parameter as PrintHeaderComponents ?? _header; Layout(); }, parameter => parameter is PrintHeaderComponents);
            SetFooter = new RelayCommand<object>(parameter => { _footer = parameter as PrintFooterComponents ?? _footer; Layout(); }, parameter => parameter is PrintFooterComponents);
            Cancel = new RelayCommand(Dispose);
        }

        /// <summary>
        /// The pages laid out; the preview is made once it holds <see cref="PageCount"/>.
        /// </summary>
        public ObservableCollection<PrintOutViewModel> PrintOut { get; } = new ObservableCollection<PrintOutViewModel>();

        /// <summary>
        /// One page: the scope's view.
        /// </summary>
        public int PageCount => 1;

        public Timestamp Timestamp { get; } = new Timestamp(DateTime.Now);

        public string DeviceSerial { get; }

        public string DeviceVariant { get; }

        public bool IsLandscape
        {
            get => _isLandscape;
            private set => SetProperty(ref _isLandscape, value);
        }

        /// <summary>
        /// The paper's size, in hundredths of an inch.
        /// </summary>
        public SizeF PageSize
        {
            get => _pageSize;
            set
            {
                _pageSize = value;
                Layout();
            }
        }

        /// <summary>
        /// The part of the page the printer can draw on.
        /// </summary>
        public RectangleF DrawArea
        {
            get => _drawArea;
            set
            {
                _drawArea = value;
                Layout();
            }
        }

        public ICommand SetLandscape { get; }

        public ICommand SetPortrait { get; }

        /// <summary>
        /// Takes the header's components (logo and name).
        /// </summary>
        public ICommand SetHeader { get; }

        /// <summary>
        /// Takes the footer's components (time, logo, address, calibration, program and unit).
        /// </summary>
        public ICommand SetFooter { get; }

        public ICommand Cancel { get; }

        private void Layout()
        {
            if (_header == null || _footer == null || _pageSize.Width <= 0 || _pageSize.Height <= 0 || _drawArea.Width <= 0 || _drawArea.Height <= 0)
            {
                return;
            }

            PrintOut.Clear();
            for (int page = 0; page < PageCount; page++)
            {
                PrintOut.Add(new PrintOutViewModel(_pageSize, _drawArea, _header, _footer, _scopeView));
            }
        }
    }

    /// <summary>
    /// A printed page: the header across the top tenth of the drawing area, the footer across its bottom
    /// tenth, the scope's view in between.
    /// </summary>
    public sealed partial class PrintOutViewModel : ViewModelBase
    {
        private const float BandShare = 0.1f;

        internal PrintOutViewModel(SizeF pageSize, RectangleF drawArea, PrintHeaderComponents header, PrintFooterComponents footer, IImage scopeView)
        {
            PageSize = pageSize;
            Header = header;
            Footer = footer;
            ScopeView = scopeView;
            var band = drawArea.Height * BandShare;
            HeaderArea = new RectangleF(drawArea.X, drawArea.Y, drawArea.Width, band);
            ScopeViewArea = new RectangleF(drawArea.X, drawArea.Y + band, drawArea.Width, drawArea.Height - 2 * band);
            FooterArea = new RectangleF(drawArea.X, drawArea.Y + drawArea.Height - band, drawArea.Width, band);
        }

        public SizeF PageSize { get; }

        public PrintHeaderComponents Header { get; }

        public PrintFooterComponents Footer { get; }

        public IImage ScopeView { get; }

        public RectangleF HeaderArea { get; }

        public RectangleF ScopeViewArea { get; }

        public RectangleF FooterArea { get; }
    }
}
