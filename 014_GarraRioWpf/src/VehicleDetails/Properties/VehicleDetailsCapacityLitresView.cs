/*
 * A user control that loads its layout from the matching XAML resource and exposes one
 * CalculatorTextBox from that layout. The constructor's InitializeComponent call triggers
 * LoadComponent, which calls Connect to fill the field before construction ends. Beyond holding
 * that reference, the class has no logic.
 */
namespace GarraRio.Wpf.VehicleDetails.Properties {
    /// <summary>
    /// VehicleDetailsCapacityLitresView
    /// </summary>
    internal sealed class VehicleDetailsCapacityLitresView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Stays null until Connect receives connection ID 1. The cast to CalculatorTextBox throws
        /// if the element is of another type.
        /// </summary>
        internal global::GarraRio.Wpf.Controls.CalculatorTextBox VehicleDetailsCapacityLitresCalculator;

        /// <summary>
        /// Once true, InitializeComponent skips loading, so the layout is parsed at most once for
        /// each control.
        /// </summary>
        private bool _contentLoaded;

        public VehicleDetailsCapacityLitresView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting the flag before LoadComponent keeps a nested call from reloading. The loader
        /// then fills this instance from the resource and calls Connect.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/VehicleDetails/Properties/VehicleDetailsCapacityLitresView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\VehicleDetails\Properties\VehicleDetailsCapacityLitresView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Returns a delegate of delegateType bound to the instance method named handler. It throws
        /// when no method of that name matches the delegate's signature.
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
            // Connection ID 1 is the calculator box, which is stored before an early return. Every
            // other ID only sets the loaded flag.
            if (connectionId == 1) {
                this.VehicleDetailsCapacityLitresCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
