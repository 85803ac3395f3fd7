#pragma warning disable
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    ///     Interaction logic for SerialDecodingFieldItemView.xaml
    /// </summary>
    internal sealed class SerialDecodingFieldItemView : TableControlBase, IComponentConnector
    {
        private bool _contentLoaded;

        public SerialDecodingFieldItemView()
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
            var resourceLocater = new Uri("/GarraRio;component/SerialDecoding/Table/Controls/Fields/SerialDecodingFieldItemView.xaml", UriKind.Relative);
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
