#pragma warning disable 1591

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter {
    using Velbebex.Interop.Windows;
    using Velbebex.Interop.Windows.Types;
    using GarraRio.Wpf.Collections;
    using GarraRio.Wpf.Controls;
    using GarraRio.Wpf.Controls.Android.Integration;
    using GarraRio.Wpf.Converters;
    using GarraRio.Wpf.Extensions;
    using GarraRio.Wpf.Helpers;
    using GarraRio.Wpf.Helpers.PopupService;
    using GarraRio.Wpf.Renderers;
    using GarraRio.Wpf.SerialDecoding;
    using GarraRio.Wpf.SerialDecoding.Table.Controls.Filter;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// SerialDecodingTableFilterAddView
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
    internal sealed partial class SerialDecodingTableFilterAddView : GarraRio.Wpf.SerialDecoding.TableControlBase, System.Windows.Markup.IComponentConnector {
        
        
        #line 38 "..\..\..\..\..\..\PicoScope\Wpf\SerialDecoding\Table\Controls\Filter\SerialDecodingTableFilterAddView.xaml"
        internal System.Windows.Controls.Border FilterPopup;
        
        #line default
        #line hidden
        
        
        #line 53 "..\..\..\..\..\..\PicoScope\Wpf\SerialDecoding\Table\Controls\Filter\SerialDecodingTableFilterAddView.xaml"
        internal System.Windows.Controls.Button AddButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GarraRio;component/Wpf/SerialDecoding/Table/Controls/Filter/SerialDecodingTab" +
                    "leFilterAddView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\PicoScope\Wpf\SerialDecoding\Table\Controls\Filter\SerialDecodingTableFilterAddView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1025:ReplaceRepetitiveArgumentsWithParamsArray")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        internal System.Delegate CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Style", "IDE1006:NamingStyle", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.FilterPopup = ((System.Windows.Controls.Border)(target));
            
            #line 39 "..\..\..\..\..\..\PicoScope\Wpf\SerialDecoding\Table\Controls\Filter\SerialDecodingTableFilterAddView.xaml"
            this.FilterPopup.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnFilterPopupKeyUp);
            
            #line default
            #line hidden
            return;
            case 2:
            this.AddButton = ((System.Windows.Controls.Button)(target));
            
            #line 54 "..\..\..\..\..\..\PicoScope\Wpf\SerialDecoding\Table\Controls\Filter\SerialDecodingTableFilterAddView.xaml"
            this.AddButton.Click += new System.Windows.RoutedEventHandler(this.OnAddButtonClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
