/*
 * Code-behind for a user control that loads its XAML layout and adds a bindable boolean HasLabel
 * dependency property, false by default.
 */
using System.Windows;
using System.Windows.Controls;
using static Velbebex.MVVM.Extensions.ExpressionExtensions;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed partial class ChannelEnabledOptionView : UserControl
    {
        /// <summary>
        /// The wrapper below only reads and writes through GetValue and SetValue, so bindings,
        /// styles and code all share this one stored value.
        /// </summary>
        public static readonly DependencyProperty HasLabelProperty = DependencyProperty.Register(
            GetPropertyNameFromTypedExpression<ChannelEnabledOptionView>(_ => _.HasLabel), typeof(bool),typeof(ChannelEnabledOptionView), new PropertyMetadata(false));

        public ChannelEnabledOptionView() => this.InitializeComponent();
        
        public bool HasLabel
        {
            get => (bool)this.GetValue(HasLabelProperty);
            set => this.SetValue(HasLabelProperty, value);
        }
    }
}
