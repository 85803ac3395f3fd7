/*
 * Declares a button subclass that carries five extra styleable values as WPF dependency
 * properties: an icon resource identifier, an inversion flag, border thickness, corner radius and
 * an optional icon colour. The static constructor registers each property once for the type. The
 * instance wrappers only read and write through GetValue and SetValue, so templates, styles and
 * bindings can set the values, and unset ones fall back to the registered defaults.
 */
using System.Windows;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;
using Color = System.Windows.Media.Color;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class ThemedImageButton : SelectedButton
    {
        #region Properties
        #region IconResourceIdProperty
        public static readonly DependencyProperty IconResourceIdProperty;

        public string IconResourceId
        {
            // Unset instances return the default resource identifier registered in the static
            // constructor, not null.
            get { return (string)GetValue(IconResourceIdProperty); }
            set { SetValue(IconResourceIdProperty, value); }
        }
        #endregion
        #region IsInvertedProperty
        public static readonly DependencyProperty IsInvertedProperty;

        public bool IsInverted
        {
            get { return (bool)GetValue(IsInvertedProperty); }
            set { SetValue(IsInvertedProperty, value); }
        }
        #endregion
        #region BorderThicknessProperty
        public static readonly DependencyProperty BorderThicknessProperty;

        /// <summary>
        /// Unless a style or binding sets it, this is a uniform 3.0 on all four sides.
        /// </summary>
        public Thickness BorderThickness
        {
            get { return (Thickness) GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }
        #endregion
        #region CornerRadiusProperty
        public static readonly DependencyProperty CornerRadiusProperty;

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius) GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        #endregion
        #region IconOverrideColorProperty
        public static readonly DependencyProperty IconOverrideColorProperty;
        /// <summary>
        /// This is fully qualified because the Color alias above names the WPF media colour. Being
        /// nullable lets null mean no override, which is also the registered default.
        /// </summary>
        public Velbebex.Common.Types.Drawing.Color? IconOverrideColor
        {
            get { return (Velbebex.Common.Types.Drawing.Color?) GetValue(IconOverrideColorProperty); }
            set { SetValue(IconOverrideColorProperty, value); }
        }
        #endregion
        #endregion

        #region Constructors
        static ThemedImageButton()
        {
            // Each name is taken from the wrapper's lambda, so renaming a wrapper keeps the
            // registered name matching it, as XAML and bindings expect.
            IconResourceIdProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(target => target.IconResourceId),
                typeof(string), typeof(ThemedImageButton),
                new PropertyMetadata("VelbebexTech.Resources.Backup"));
            IsInvertedProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(target => target.IsInverted),
                typeof(bool), typeof(ThemedImageButton),
                new PropertyMetadata(false));
            BorderThicknessProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(target => target.BorderThickness),
                typeof(Thickness), typeof(ThemedImageButton),
                new PropertyMetadata(new Thickness(3.0)));
            // The 3.0 default rounds all four corners by the same radius.
            CornerRadiusProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(target => target.CornerRadius),
                typeof(CornerRadius), typeof(ThemedImageButton),
                new PropertyMetadata(new CornerRadius(3.0)));
            IconOverrideColorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(target => target.IconOverrideColor),
                typeof(Velbebex.Common.Types.Drawing.Color?), typeof(ThemedImageButton),
                new PropertyMetadata(null));
        }
        #endregion
    }
}
