#pragma warning disable
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using System.Collections.Generic;
using Velbebex.MVVM.IoC;
using ConverterSupport;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    ///     Interaction logic for SerialDecodingFieldsView.xaml
    /// </summary>
    internal sealed class SerialDecodingFieldsView : TableControlBase, IComponentConnector
    {
        private PopupWindow PopupWindow;

        private bool _contentLoaded;

        public SerialDecodingFieldsView()
        {
            InitializeComponent();
        }

        private void OnButtonPreviewMouseDown(object source, MouseButtonEventArgs e)
        {
            e.Handled = ShowPopupWindow();
        }

        private bool ShowPopupWindow()
        {
            if (PopupWindow != null)
            {
                return false;
            }

            PopupWindow = popupService.ShowPopupWindow(ListPopup,
                new DependencyPropertyPopupSettings
                {
                    HasTitleBar = false,
                    CanPopOut = false,
                    Positions = new List<IPopupPosition>
                    {
                        new PopupPosition(new PopupParent(this), 0)
                        {
                            ParentRelation = PopupRelation.BottomRight,
                            ChildRelation = PopupRelation.TopRight
                        }
                    }
                }) as PopupWindow;

            if (PopupWindow == null)
            {
                return false;
            }

            PopupWindow.DataContext = DataContext;
            PopupWindow.Deactivated += OnPopupWindowDeactivated;
            return true;
        }

        [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            var resourceLocater = new Uri("/GarraRio;component/SerialDecoding/Table/Controls/Fields/SerialDecodingFieldsView.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        internal Delegate CreateHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                ListPopup = (Border)target;
                return;
            }

            _contentLoaded = true;
        }

        private void OnPopupWindowDeactivated(object sender, EventArgs e)
        {
            if (PopupWindow == null)
            {
                return;
            }

            PopupWindow.Deactivated -= OnPopupWindowDeactivated;
            if (!PopupWindow.IsClosed)
            {
                popupService.PopDown(PopupWindow);
            }

            PopupWindow = null;
        }

        internal Border ListPopup;

        private static readonly IPopupService popupService = VelbebexIoC.Default.Resolve<IPopupService>("PopupService");
    }
}
