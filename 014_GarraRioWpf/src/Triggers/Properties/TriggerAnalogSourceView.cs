/*
 * A user control whose constructor loads its layout from the XAML resource packaged in the
 * GarraRio assembly. It names no elements and wires no events, so loading the layout is its only
 * work.
 */
namespace GarraRio.Wpf.Triggers.Properties {
    /// <summary>
    /// TriggerAnalogSourceView
    /// </summary>
    internal sealed class TriggerAnalogSourceView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Guards against a second load. It is set before the layout loads and again by Connect,
        /// and once it is true InitializeComponent returns at once.
        /// </summary>
        private bool _contentLoaded;

        public TriggerAnalogSourceView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// LoadComponent reads the resource at the relative pack URI into this instance and calls
        /// Connect for any named parts. The flag is set first, so a nested call cannot load the
        /// layout twice.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Triggers/Properties/TriggerAnalogSourceView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\Triggers\Properties\TriggerAnalogSourceView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Binds a delegate of the requested type to this instance's method named by handler.
        /// Delegate.CreateDelegate throws if no method of that name fits the delegate's signature.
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
            // No element here carries a connection ID, so every call only marks the content as
            // loaded.
            this._contentLoaded = true;
        }
    }
}
