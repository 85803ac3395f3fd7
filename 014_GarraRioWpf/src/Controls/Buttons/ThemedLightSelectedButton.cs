using System.Windows;
using ConverterSupport;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class ThemedLightSelectedButton : SelectedButton
    {
        #region Properties
        #region CornerRadiusProperty
        /// <summary>
        /// Gets/Sets the value for the Corner Radius that was assigned to this button.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty;
        
        /// <summary>
        /// Sets CornerRadiusProperty to the value provided in the XAML, or if none is provided, it uses the value defined here.
        /// </summary>
        public CornerRadius CornerRadius
        {
            // The cast relies on the registered type being CornerRadius.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        #endregion
        #endregion Properties

        #region Constructors
        /// <summary>
        /// The default radius comes from a shared constant, cast to double because CornerRadius
        /// takes doubles, so these buttons stay in step with others using the same constant.
        /// </summary>
        static ThemedLightSelectedButton()
        {
            CornerRadiusProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<HintedButton>(target => target.CornerRadius),
                typeof(CornerRadius), typeof(ThemedLightSelectedButton),
                new UIPropertyMetadata(new CornerRadius((double)CornerRadii.CornerRadiusNormal)));
        }
        #endregion Constructors
    }
}
