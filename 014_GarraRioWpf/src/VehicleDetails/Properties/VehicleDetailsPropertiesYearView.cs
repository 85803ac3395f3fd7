/*
 * A user control that loads its layout from the matching XAML resource and holds one
 * CalculatorTextBox taken from it. LoadComponent, run from InitializeComponent in the constructor,
 * calls Connect, which assigns the field. The view does nothing further with the box itself.
 */
namespace GarraRio.Wpf.VehicleDetails.Properties {
    /// <summary>
    /// VehicleDetailsPropertiesYearView
    /// </summary>
    internal sealed class VehicleDetailsPropertiesYearView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Null before the layout loads. Connect fills it on connection ID 1, and the cast throws
        /// if the element is not a CalculatorTextBox.
        /// </summary>
        internal global::GarraRio.Wpf.Controls.CalculatorTextBox VehicleDetailsPropertiesYearCalculator;

        /// <summary>
        /// Prevents a second layout load when InitializeComponent is called again on the same
        /// instance.
        /// </summary>
        private bool _contentLoaded;

        public VehicleDetailsPropertiesYearView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The flag is set before loading. LoadComponent reads the resource at the relative URI
        /// into this control, calling back Connect for named parts.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/VehicleDetails/Properties/VehicleDetailsPropertiesYearView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\VehicleDetails\Properties\VehicleDetailsPropertiesYearView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Creates a delegate of the given type bound to this control's method called handler. It
        /// throws if no method of that name fits the signature.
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
            // ID 1 stores the calculator box and returns before the flag line. Any other ID only
            // marks the content as loaded.
            if (connectionId == 1) {
                this.VehicleDetailsPropertiesYearCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
