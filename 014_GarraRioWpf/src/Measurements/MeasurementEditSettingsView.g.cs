#pragma warning disable 1591

namespace GarraRio.Wpf.Measurements {
    
    
    /// <summary>
    /// MeasurementEditSettingsView
    /// </summary>
    internal sealed partial class MeasurementEditSettingsView : GarraRio.Wpf.Measurements.MeasurementEditSettings.MeasurementEditViewBase, global::System.Windows.Markup.IComponentConnector {
        
        #line 25 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal System.Windows.Controls.Grid MeasurementSettingsGridControl;

        #line default
        #line hidden
        
        #line 122 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl ChannelMultiStateControl;

        #line default
        #line hidden
        
        #line 174 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl SecondaryChannelMultiStateControl;

        #line default
        #line hidden
        
        #line 225 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl ViewportMultiStateControl;

        #line default
        #line hidden
        
        #line 272 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal GarraRio.Wpf.Controls.UpDownGroup MeasurementSettingsHysteresisUpDownGroup;

        #line default
        #line hidden
        
        #line 338 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal System.Windows.Controls.UserControl MeasurementSettingsHysteresisCalculatorContainer;

        #line default
        #line hidden
        
        #line 360 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal GarraRio.Wpf.Controls.CalculatorTextBox MeasurementEditSettingsHysteresisCalculator;

        #line default
        #line hidden
        
        private bool _contentLoaded;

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
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Measurements/MeasurementEditSettingsView.xaml"
                                        , System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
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
            switch (connectionId)
            {
            case 1:
            this.MeasurementSettingsGridControl = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.ChannelMultiStateControl = ((GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl)(target));
            return;
            case 3:
            this.SecondaryChannelMultiStateControl = ((GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl)(target));
            return;
            case 4:
            this.ViewportMultiStateControl = ((GarraRio.Wpf.Controls.MultiState.SynchronizedChoiceWrappingMultiStateControl)(target));
            return;
            case 5:
            this.MeasurementSettingsHysteresisUpDownGroup = ((GarraRio.Wpf.Controls.UpDownGroup)(target));
            return;
            case 6:
            this.MeasurementSettingsHysteresisCalculatorContainer = ((System.Windows.Controls.UserControl)(target));
            
            #line 357 "..\..\..\..\..\..\PicoScopeApp\Velbebex.GUI.WPF.GarraRio\GarraRio.Wpf\Measurements\MeasurementEditSettingsView.xaml"
            this.MeasurementSettingsHysteresisCalculatorContainer.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.PreviewMouseDownHandler);
            
            #line default
            #line hidden
            return;
            case 7:
            this.MeasurementEditSettingsHysteresisCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
