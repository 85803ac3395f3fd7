#pragma warning disable
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    ///     Interaction logic for SerialDecodingTableFilterQuerySetupView.xaml
    /// </summary>
    internal sealed class SerialDecodingTableFilterQuerySetupView : UserControl, IComponentConnector
    {
        private bool _contentLoaded;

        public SerialDecodingTableFilterQuerySetupView()
        {
            InitializeComponent();
        }

        [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            var resourceLocater = new Uri("/GarraRio;component/SerialDecoding/Table/Controls/Filter/SerialDecodingTableFilterQuerySetupView.xaml", UriKind.Relative);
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
            _contentLoaded = true;
        }
    }
}
