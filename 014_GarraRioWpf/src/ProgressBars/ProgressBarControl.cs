/*
 * Base user control that declares three dependency properties, a resource id string, a progress
 * value and a maximum, so derived XAML views can bind to and style them. Each property is
 * registered under the name taken from a lambda over its own CLR wrapper.
 */
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ProgressBars
{
    internal class ProgressBarControl : UserControl
    {
        /// <summary>
        /// The registered name comes from the x =&gt; x.ResourceId expression and not from a
        /// literal string. The default is an empty string.
        /// </summary>
        public static readonly DependencyProperty ResourceIdProperty = DependencyProperty.Register(  
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ProgressBarControl>( x => x.ResourceId), typeof(string), typeof(ProgressBarControl), new PropertyMetadata(""));


        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(  
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ProgressBarControl>( x => x.Progress), typeof(double), typeof(ProgressBarControl), new PropertyMetadata(0.0));


        /// <summary>
        /// Maximum defaults to 100 and Progress to 0. The code here neither limits Progress to
        /// Maximum nor rejects negative values.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(  
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ProgressBarControl>( x => x.Maximum), typeof(double), typeof(ProgressBarControl), new PropertyMetadata(100.0));


        /// <summary>
        /// These wrappers only call GetValue and SetValue. WPF bindings set the dependency property
        /// directly, so logic added to a wrapper would be skipped.
        /// </summary>
        public string ResourceId
        {
            get => (string)GetValue(ResourceIdProperty);
            set => SetValue(ResourceIdProperty, value);
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

    }
}
