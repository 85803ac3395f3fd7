#pragma warning disable 1591

namespace GarraRio.Wpf.Timebase {
    
    
    /// <summary>
    /// TimebaseSampleConfigView
    /// </summary>
    internal sealed partial class TimebaseSampleConfigView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 19 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal System.Windows.Controls.StackPanel SamplingView;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal System.Windows.Controls.Label SampleModeLabel;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.Buttons.ThemedToolTipButton SampleModeToolTipButton;
        
        #line default
        #line hidden
        
        
        #line 73 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.MultiState.TextWrappingMultiStateControl SamplingModeMultiState;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal System.Windows.Controls.Label TargetNoSamplesLabel;
        
        #line default
        #line hidden
        
        
        #line 95 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.UpDownGroup TimeBaseUpDownControl;
        
        #line default
        #line hidden
        
        
        #line 102 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.CalculatorTextBox MaxSamplesCalculator;
        
        #line default
        #line hidden
        
        
        #line 111 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal System.Windows.Controls.Label TargetSampleRateLabel;
        
        #line default
        #line hidden
        
        
        #line 121 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.UpDownGroup TimeBaseFixedRateUpDownControl;
        
        #line default
        #line hidden
        
        
        #line 128 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
        internal GarraRio.Wpf.Controls.CalculatorTextBox SampleRateCalculator;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Generated code.")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio.Wpf;V7.1.39.4025;component/main/timebase/configuration/timebasesample" +
                    "configview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal System.Delegate CreateMethodDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification="Unavoidable Generated Code")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.SamplingView = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 2:
            this.SampleModeLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.SampleModeToolTipButton = ((GarraRio.Wpf.Controls.Buttons.ThemedToolTipButton)(target));
            return;
            case 4:
            this.SamplingModeMultiState = ((GarraRio.Wpf.Controls.MultiState.TextWrappingMultiStateControl)(target));
            return;
            case 5:
            this.TargetNoSamplesLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 6:
            this.TimeBaseUpDownControl = ((GarraRio.Wpf.Controls.UpDownGroup)(target));
            return;
            case 7:
            
            #line 100 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
            ((System.Windows.Controls.UserControl)(target)).PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.MaxSamplesUserControlMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 8:
            this.MaxSamplesCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
            return;
            case 9:
            this.TargetSampleRateLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 10:
            this.TimeBaseFixedRateUpDownControl = ((GarraRio.Wpf.Controls.UpDownGroup)(target));
            return;
            case 11:
            
            #line 119 "..\..\..\..\Main\Timebase\Configuration\TimebaseSampleConfigView.xaml"
            ((System.Windows.Controls.UserControl)(target)).PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.SampleRateUserControlMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 12:
            this.SampleRateCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
