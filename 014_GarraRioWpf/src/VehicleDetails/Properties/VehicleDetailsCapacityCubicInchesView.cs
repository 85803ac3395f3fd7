/*
 * A user control that loads its layout from the matching XAML resource and keeps a reference to
 * one CalculatorTextBox from it. Construction runs InitializeComponent, and LoadComponent calls
 * Connect during that call, so the field is set before the constructor returns. The class adds no
 * behaviour beyond that reference.
 */
namespace GarraRio.Wpf.VehicleDetails.Properties {
    /// <summary>
    /// VehicleDetailsCapacityCubicInchesView
    /// </summary>
    internal sealed class VehicleDetailsCapacityCubicInchesView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Null until the layout loads. Connect assigns it when connection ID 1 arrives, casting
        /// the target, which throws if the element has another type.
        /// </summary>
        internal global::GarraRio.Wpf.Controls.CalculatorTextBox VehicleDetailsCapacityCubicInchesCalculator;

        /// <summary>
        /// Records that the layout was loaded, so a repeated InitializeComponent call does nothing.
        /// </summary>
        private bool _contentLoaded;

        public VehicleDetailsCapacityCubicInchesView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The flag is raised first, then LoadComponent parses the resource at the relative URI
        /// into this instance and calls back Connect for each named element.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/VehicleDetails/Properties/VehicleDetailsCapacityCubicInchesView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\VehicleDetails\Properties\VehicleDetailsCapacityCubicInchesView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Builds a delegate of the requested type bound to this control's method named handler.
        /// Delegate.CreateDelegate throws if no suitable method exists.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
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
            // ID 1 stores the calculator box and returns early without touching the flag. Any
            // other ID falls through and only marks the content as loaded.
            if (connectionId == 1) {
                this.VehicleDetailsCapacityCubicInchesCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
