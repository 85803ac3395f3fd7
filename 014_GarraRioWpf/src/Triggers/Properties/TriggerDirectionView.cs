/*
 * A user control that loads its layout from the matching XAML resource and keeps one reference, to
 * a Border element. Connect assigns that reference while LoadComponent runs inside the
 * constructor, so the field is usable once construction finishes.
 */
namespace GarraRio.Wpf.Triggers.Properties {
    /// <summary>
    /// TriggerDirectionView
    /// </summary>
    internal sealed class TriggerDirectionView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Null until InitializeComponent has run. Connect fills it when the loader reports
        /// connection ID 1.
        /// </summary>
        internal global::System.Windows.Controls.Border Border;

        /// <summary>
        /// Stops InitializeComponent from loading the layout more than once per instance.
        /// </summary>
        private bool _contentLoaded;

        public TriggerDirectionView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The flag is set before loading. LoadComponent reads the resource at the relative URI
        /// into this control and calls Connect for each named part, which is how Border is filled.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Triggers/Properties/TriggerDirectionView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\Triggers\Properties\TriggerDirectionView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Creates a delegate of the given type bound to this control's method named handler. It
        /// throws if no method of that name fits.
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
            // ID 1 is the border. It is stored and the method returns without touching the flag,
            // while any other ID only marks the content as loaded.
            if (connectionId == 1) {
                this.Border = ((System.Windows.Controls.Border)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
