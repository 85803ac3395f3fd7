/*
 * A user control that only loads its XAML resource on construction; it keeps no element references
 * or handlers, so its connector callback just flags the content as loaded.
 */
namespace GarraRio.Wpf.Triggers.Properties
{
    /// <summary>
    /// TriggerTimeDelayView
    /// </summary>
    internal sealed class TriggerTimeDelayView : global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Flipped to true before LoadComponent, so InitializeComponent runs its load once and any
        /// later call returns immediately.
        /// </summary>
        private bool _contentLoaded;

        public TriggerTimeDelayView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/GarraRio;component/Triggers/Properties/TriggerTimeDelayView.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Source\Broker\Velbebex.Triggers\Properties\Trigger\TriggerTimeDelayView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
            
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal global::System.Delegate CreateEventDelegate(global::System.Type delegateType, string handler)
        {
            // Builds a delegate of delegateType bound to this instance for the method called
            // handler; Delegate.CreateDelegate throws if the name matches no method with a fitting
            // signature.
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0"), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification="Unavoidable as this is generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Unavoidable as this is generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Unavoidable as this is generated code.")]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // No connection id is handled, so every call just records that content is loaded.
            this._contentLoaded = true;
        }
    }
}
