/*
 * A user control that loads its XAML resource once and uses the connector to receive two objects:
 * id 1, a user control whose PreviewMouseLeftButtonDown goes to a handler, and id 2, the
 * CalculatorTextBox kept in DelayCalculator. Pressing the left button on the id 1 control calls
 * ShowPopup on that text box, and the press counts as handled exactly when ShowPopup returns true.
 */
namespace GarraRio.Wpf.Triggers.Properties
{
    /// <summary>
    /// TriggerTimeDelayValueView
    /// </summary>
    internal sealed class TriggerTimeDelayValueView : global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Assigned by Connect for id 2; the press handler relies on it being set before the first
        /// press.
        /// </summary>
        internal global::GarraRio.Wpf.Controls.CalculatorTextBox DelayCalculator;
        private bool _contentLoaded;

        public TriggerTimeDelayValueView()
        {
            this.InitializeComponent();
        }

        private void DelayUserControlMouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
        {
            // ShowPopup's result decides routing: true ends the press here, false lets inner
            // elements still get it.
            e.Handled = this.DelayCalculator.ShowPopup();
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
            global::System.Uri resourceLocater = new global::System.Uri("/GarraRio;component/Triggers/Properties/TriggerTimeDelayValueView.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Source\Broker\Velbebex.Triggers\Properties\Trigger\TriggerTimeDelayValueView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
            
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        internal global::System.Delegate CreateEventDelegate(global::System.Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0"), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification="Unavoidable as this is generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Unavoidable as this is generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Unavoidable as this is generated code.")]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            // Attached to the tunnelling preview event, so the handler runs before any element
            // inside the control sees the press.
            case 1:
            
            #line 6 "..\..\..\..\..\..\Source\Broker\Velbebex.Triggers\Properties\Trigger\TriggerTimeDelayValueView.xaml"
            ((System.Windows.Controls.UserControl)(target)).PreviewMouseLeftButtonDown += this.DelayUserControlMouseLeftButtonDown;
            
            #line default
            #line hidden
            return;
            case 2:
            this.DelayCalculator = ((GarraRio.Wpf.Controls.CalculatorTextBox)(target));
            return;
            }
            // Ids 1 and 2 return early, so only other ids fall through to set the loaded flag.
            this._contentLoaded = true;
        }
    }
}
