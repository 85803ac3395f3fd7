/*
 * Opens a data-source picker popup for one edge decoder input item when its change control is
 * clicked. It closes that popup on Escape, on Tab, when the popup loses activation, on a close
 * request, or when the item unloads. The popupWindow field is the shared state: PopupDataSource
 * sets it and attaches handlers, and OnPopdown detaches them, pops the window down if it is still
 * open, and clears the field so the next click opens a new popup.
 */
using ConverterSupport;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// Interaction logic for EdgeDecoderInputCollectionItemView.xaml
    /// </summary>
    internal sealed partial class EdgeDecoderInputCollectionItemView : UserControl
    {
        public EdgeDecoderInputCollectionItemView()
        {
            InitializeComponent();

            // Closing on unload keeps a popup from outliving the item that opened it.
            Unloaded += OnPopdown;
        }

        // MUST ALWAYS BE A CONCRETE POPUP SERVICE (NOT DEPENDENT ON CURRENT COMPONENT COMPOSITION)
        private static readonly IPopupService popupService = VelbebexIoC.Default.Resolve<IPopupService>();

        private PopupWindow popupWindow = null;

        /// <summary>
        /// Returns true on every path so the triggering click is marked handled; a click while a
        /// popup is already open changes nothing.
        /// </summary>
        private bool PopupDataSource()
        {
            if (popupWindow != null)
            {
                // Do NOT toggle
                return true;
            }

            popupWindow = popupService.ShowPopupWindow(
                PopupContent,
                new DependencyPropertyPopupSettings
                {
                    HasTitleBar = true,
                    CanPopOut = true,
                    ShowInitiallyAsPoppedOut = true,
                    Positions = new[]
                        {
                            new PopupPosition(
                                new PopupParent(ChangeDataSource),
                                PopupPositionOptions.Bottom | PopupPositionOptions.CenterX)
                            {
                                ParentRelation = PopupRelation.Inner,
                                ChildRelation = PopupRelation.Inner
                            }
                        }
                }) as PopupWindow;

            // If the service returns no PopupWindow, no handlers are attached and the field stays
            // null, so the next click tries again.
            if (popupWindow == null)
            {
                return true;
            }

            // The popup content binds to the same item as this view.
            popupWindow.DataContext = DataContext;

            popupWindow.Deactivated += this.OnPopdown;
            popupWindow.KeyDown += OnPopdownKeyDown;
            return true;
        }

        private void OnPopdownKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            switch (key)
            {
                case Key.Escape:
                    OnPopdown(sender, e);
                    break;
                case Key.Tab:
                    OnPopdown(sender, e);
                    break;
            }
        }

        /// <summary>
        /// A call with no open popup returns at once, so the unload, deactivation and key paths may
        /// all reach it without effect after the first.
        /// </summary>
        private void OnPopdown(object sender, System.EventArgs e)
        {
            if (popupWindow == null)
            {
                return;
            }

            popupWindow.Deactivated -= OnPopdown;
            popupWindow.KeyDown -= OnPopdownKeyDown;

            // The window may already have been closed, so PopDown is requested only for an open
            // one.
            if (!popupWindow.IsClosed)
            {
                popupService.PopDown(popupWindow);
            }

            popupWindow = null;
        }

        /// <summary>
        /// Matches the Action signature of a close request event and closes the popup without a
        /// sender or event arguments.
        /// </summary>
        private void OnClosePopupRequest() => OnPopdown(sender: null, e: null);

        /// <summary>
        /// Marks the mouse event handled with PopupDataSource's result, which is always true.
        /// </summary>
        private void OnDataSourceChangedClick(object sender, MouseButtonEventArgs e) => e.Handled = PopupDataSource();
    }
}
