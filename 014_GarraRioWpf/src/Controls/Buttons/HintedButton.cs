/*
 * Extends the selected button with a hint flag, an integer text padding and a corner radius, all
 * registered as dependency properties in the static constructor. Each CLR property is a thin
 * GetValue/SetValue wrapper, and the class has no other logic.
 */
using System.Windows;
using ConverterSupport;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HintedButton : SelectedButton
    {
        #region Dependency properties registration

        public static readonly DependencyProperty IsHintedProperty;

        public static readonly DependencyProperty TextPaddingProperty;


        public static readonly DependencyProperty CornerRadiusProperty;

        #endregion

        static HintedButton()
        {
            // No metadata is given, so the flag defaults to false.
            IsHintedProperty =DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<HintedButton>(c => c.IsHinted), 
                typeof(bool), typeof(HintedButton));

            // The type is int, so any value set or bound here must be an int. A double, for
            // example, would be rejected by SetValue.
            TextPaddingProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<HintedButton>(c => c.TextPadding), 
                typeof(int), typeof(HintedButton), new PropertyMetadata(2));

            // The default is a uniform radius on all four corners, built from CornerRadiusNormal
            // after a cast to double for the CornerRadius constructor.
            CornerRadiusProperty = System.Windows.DependencyProperty.Register
                (ExpressionExtensions.GetPropertyNameFromTypedExpression<HintedButton>(c => c.CornerRadius), typeof(System.Windows.CornerRadius), 
                typeof(HintedButton), new System.Windows.UIPropertyMetadata(new System.Windows.CornerRadius((double)CornerRadii.CornerRadiusNormal)));
        }

        #region Property accessors

        public bool IsHinted
        {
            get { return (bool)GetValue(IsHintedProperty); }
            set { SetValue(IsHintedProperty, value); }
        }

        public int TextPadding
        {
            get { return (int)GetValue(TextPaddingProperty); }
            set { SetValue(TextPaddingProperty, value); }
        }

        /// <summary>
        /// The full type name keeps the type distinct from this property of the same name.
        /// </summary>
        public System.Windows.CornerRadius CornerRadius
        {
            get { return (System.Windows.CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }

        }

        #endregion
    }
}
