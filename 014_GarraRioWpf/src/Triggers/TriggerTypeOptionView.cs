/*
 * Opens a popup below a change-type button and closes it again on focus loss, Escape, Tab or
 * unload. A preview left press on the button runs ShowPopup, which asks the shared popup service
 * to show the PopupContent border anchored under the button. ShowPopup then copies this view's
 * DataContext onto the popup window and subscribes to the window's Deactivated and KeyDown events.
 * OnClosePopupRequest reverses those steps: it unsubscribes, asks the service to pop the window
 * down if it is still open, and clears popupWindow. Whether popupWindow is null is the only record
 * of whether a popup is showing.
 */
namespace GarraRio.Wpf.Triggers {
    /// <summary>
    /// TriggerTypeOptionView
    /// </summary>
    internal sealed class TriggerTypeOptionView : global::System.Windows.Controls.Grid, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Resolved once for the type from the IoC container under the key GarraRioPopupService, so
        /// every instance of this view shares one service.
        /// </summary>
        private static readonly global::Velbebex.Services.PopupService.IPopupService popupService =
            global::Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<global::Velbebex.Services.PopupService.IPopupService>("GarraRioPopupService");

        /// <summary>
        /// Non-null only while this view has a popup it opened. ShowPopup will not open another,
        /// and the close path resets it to null.
        /// </summary>
        private global::GarraRio.Wpf.Helpers.PopupService.PopupWindow popupWindow;

        internal global::System.Windows.Controls.Button ChangeTypeButton;

        internal global::System.Windows.Controls.Border PopupContent;

        private bool _contentLoaded;

        public TriggerTypeOptionView() {
            this.InitializeComponent();
            // Closing on Unloaded keeps an open popup from outliving the view once the view leaves
            // the visual tree.
            Unloaded += new global::System.Windows.RoutedEventHandler(OnViewUnloaded);
        }

        private void OnViewUnloaded(object o, global::System.Windows.RoutedEventArgs e) => OnClosePopupRequest(o, e);

        /// <summary>
        /// Returns true only when a new popup was opened. It returns false when one is already open
        /// or when the service's result is not a PopupWindow.
        /// </summary>
        private bool ShowPopup() {
            if (this.popupWindow != null)
                return false;
            this.popupWindow =
                TriggerTypeOptionView.popupService.ShowPopupWindow(
                    this.PopupContent,
                    new global::ConverterSupport.DependencyPropertyPopupSettings()
                    {
                        HasTitleBar = false,
                        CanPopOut = false,
                        ShowInitiallyAsPoppedOut = true,
                        Positions = new global::System.Collections.Generic.List<global::Velbebex.Services.PopupService.IPopupPosition>()
                        {
                            new global::Velbebex.Services.PopupService.PopupPosition(
                                new global::ConverterSupport.PopupParent(this.ChangeTypeButton),
                                0)
                            {
                                ParentRelation = global::Velbebex.Services.PopupService.PopupRelation.MiddleBottom,
                                ChildRelation = global::Velbebex.Services.PopupService.PopupRelation.MiddleTop
                            }
                        }
                    }) as global::GarraRio.Wpf.Helpers.PopupService.PopupWindow;
            // The as-cast yields null for any other window type, and then there is nothing to
            // track or unhook.
            if (this.popupWindow == null)
                return false;
            // Giving the popup this view's DataContext lets bindings inside the shown content
            // resolve against the same object the view uses.
            this.popupWindow.DataContext = this.DataContext;
            this.popupWindow.Deactivated += new global::System.EventHandler(OnClosePopupRequest);
            this.popupWindow.KeyDown += new global::System.Windows.Input.KeyEventHandler(OnKeyDown);
            return true;
        }

        /// <summary>
        /// Escape and Tab both close the popup, and every other key is ignored.
        /// </summary>
        private void OnKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            switch (e.Key) {
                case global::System.Windows.Input.Key.Escape: {
                        this.OnClosePopupRequest(sender, e);
                        break;
                    }

                case global::System.Windows.Input.Key.Tab: {
                        this.OnClosePopupRequest(sender, e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Handlers are removed before PopDown, so the closing window cannot call back into this
        /// method. A fresh delegate removes the handler because delegates compare by target and
        /// method. Null sender and arguments are accepted, since neither is read.
        /// </summary>
        private void OnClosePopupRequest(object sender, global::System.EventArgs e) {
            if (this.popupWindow == null)
                return;
            this.popupWindow.Deactivated -= new global::System.EventHandler(OnClosePopupRequest);
            this.popupWindow.KeyDown -= new global::System.Windows.Input.KeyEventHandler(OnKeyDown);
            // When the window is already closed, PopDown is skipped, but the reference is still
            // cleared so a later press can open a new popup.
            if (!this.popupWindow.IsClosed)
                TriggerTypeOptionView.popupService.PopDown(this.popupWindow);
            this.popupWindow = null;
        }

        /// <summary>
        /// Handled is set only when a popup actually opened, which stops the preview press from
        /// reaching the button's own handling.
        /// </summary>
        private void OnChangeTypeButtonMouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e) => e.Handled = this.ShowPopup();

        /// <summary>
        /// Closes the popup without an event source by passing nulls to the handler overload, which
        /// ignores both.
        /// </summary>
        private void OnClosePopupRequest() {
            this.OnClosePopupRequest(null, null);
        }

        /// <summary>
        /// Loads the layout once; LoadComponent calls Connect, which fills ChangeTypeButton and
        /// PopupContent before the constructor subscribes to Unloaded.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Triggers/TriggerTypeOptionView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\Triggers\TriggerTypeOptionView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        /// <summary>
        /// Connect
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // ID 1 is the change-type button, whose preview left press is hooked here. ID 2 is the
            // border later shown as popup content. Any other ID only marks the content as loaded.
            switch (connectionId)
            {
            case 1:
            this.ChangeTypeButton = ((System.Windows.Controls.Button)(target));
            
            #line 88 "..\..\..\..\Wpf\Triggers\TriggerTypeOptionView.xaml"
            this.ChangeTypeButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnChangeTypeButtonMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.PopupContent = ((System.Windows.Controls.Border)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
