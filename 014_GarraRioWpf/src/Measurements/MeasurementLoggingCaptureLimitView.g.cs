#pragma warning disable 1591

namespace GarraRio.Wpf.Measurements {
    
    
    /// <summary>
    /// MeasurementLoggingCaptureLimitView
    /// </summary>
    internal sealed class MeasurementLoggingCaptureLimitView : GarraRio.Wpf.Measurements.MeasurementLoggingLimitBaseView, global::System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;

        public MeasurementLoggingCaptureLimitView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Measurements/MeasurementLoggingCaptureLimitView.xaml"
                                        , System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementLoggingCaptureLimitView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal System.Delegate CreateHandlerDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
