/*
 * Provides a labelled image button that opens a probe auto-setup popup below itself when clicked,
 * using the view model in ChannelProbeOptionDataContext. One popup service is resolved in the
 * static constructor and shared by every instance. On a click, ShowChildWindow opens the popup and
 * stores it in _childWindow, then subscribes to its Deactivated event. When the popup loses
 * activation, the handler unsubscribes, pops the popup down if it is still open and clears the
 * field, so the next click can open it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Definitions;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.ChannelOptions.Probes;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class FoundProbeButton : ColourImageLabelledButton
    {
        private static readonly IPopupService PopupService;

        private PopupWindow _childWindow;

        public FoundProbeButton()
        {
            // These are local values, so they take precedence over any style setters for the same
            // properties.
            ImageLocation = Dock.Top;
            ImageWidth = 68;
            ImageHeight = 69;
            ImageMargin = new Thickness(3);
            LabelLocation = Dock.Bottom;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelVerticalAlignment = VerticalAlignment.Stretch;
            LabelMargin = new Thickness(3);
            LabelFontSize = Fonts.Small;
            BorderThickness = IsEnabled ? new Thickness(4) : new Thickness(3);
            IsEnabled = true;
        }

        #region Dependency properties registration

        public static readonly DependencyProperty ChannelProbeOptionDataContextProperty;

        #endregion

        static FoundProbeButton()
        {
            #region Dependency properties registration

            // The static constructor runs before the first instance exists, so the service is set
            // before any OnClick can run.
            PopupService = Ioc.GetSingleton<IPopupService>();

            // No metadata is given, so the default is null, and clicks open nothing until a view
            // model is assigned.
            ChannelProbeOptionDataContextProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<FoundProbeButton>(c => c.ChannelProbeOptionDataContext),
                    typeof (ChannelProbeOptionViewModel), typeof (FoundProbeButton));

            #endregion
        }

        protected override void OnClick()
        {
            // The base call first raises Click and runs any Command, and only then does the popup
            // open.
            base.OnClick();

            ShowChildWindow();
        }

        private void ShowChildWindow()
        {
            var vm = ChannelProbeOptionDataContext;

            // Allows one popup per button: repeat clicks while the popup is open, or clicks with
            // no view model, do nothing.
            if (_childWindow != null || vm == null) return;

            var popupSettings = new DependencyPropertyPopupSettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(this), 0)
                    {
                        ParentRelation = PopupRelation.None,
                        ChildRelation = PopupRelation.Bottom
                    }
                }
            };

            // If the service returns something that is not a PopupWindow, the as-cast yields null.
            // The field then stays null, and a later click tries again.
            _childWindow =
                PopupService.ShowPopupWindow(new ProbeAutoSetupPopup
                {
                    ChannelProbeOptionDataContext = vm
                }, popupSettings) as PopupWindow;

            if (_childWindow == null) return;

            // This subscription is the only route by which _childWindow is reset to null.
            _childWindow.Deactivated += OnChildWindowDeactivated;
        }

        public void ClosePopup()
        {
            // This does not clear the field; only OnChildWindowDeactivated clears it.
            if (_childWindow == null) return;

            PopupService.PopDown(_childWindow);
        }

        private void OnChildWindowDeactivated(object sender, EventArgs e)
        {
            if (_childWindow == null) return;

            // Unsubscribing first means any further Deactivated event raised while the popup is
            // popped down does not run this handler again.
            _childWindow.Deactivated -= OnChildWindowDeactivated;

            if (!_childWindow.IsClosed)
                PopupService.PopDown(_childWindow);

            _childWindow = null;
        }

        #region Property accessors

        public ChannelProbeOptionViewModel ChannelProbeOptionDataContext
        {
            get { return (ChannelProbeOptionViewModel) GetValue(ChannelProbeOptionDataContextProperty); }
            set { SetValue(ChannelProbeOptionDataContextProperty, value); }
        }

        #endregion
    }
}
