/*
 * A user control that only loads its layout from the matching XAML resource in the GarraRio
 * assembly when it is constructed. It keeps no references to elements and attaches no handlers.
 */
namespace GarraRio.Wpf.Triggers.Properties {
    /// <summary>
    /// TriggerConditionView
    /// </summary>
    internal sealed class TriggerConditionView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Once true, later InitializeComponent calls return without reloading, so each instance
        /// parses its layout at most once.
        /// </summary>
        private bool _contentLoaded;

        public TriggerConditionView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The flag is raised before LoadComponent runs. LoadComponent fills this instance from the
        /// resource at the relative URI and calls back Connect for named parts.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "WPF")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Triggers/Properties/TriggerConditionView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Wpf\Triggers\Properties\TriggerConditionView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Returns a delegate of delegateType bound to the instance method called handler on this
        /// control. Delegate.CreateDelegate throws when no method of that name matches the
        /// signature.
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
            // Nothing in this layout is named, so whatever ID arrives, the call only records that
            // the content is loaded.
            this._contentLoaded = true;
        }
    }
}
