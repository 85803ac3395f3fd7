using System.Linq.Expressions;
using System.Windows;
using Velbebex.MVVM;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// Exposes the shared font sizes as read-only dependency properties so XAML can bind to them.
    /// Each value is the property's default metadata and is never set, so every instance reports
    /// the same sizes as Velbebex.Services.Definitions.Fonts.
    /// </summary>
    internal sealed class Fonts : DependencyObject
    {
        /// <summary>
        /// The property paths of a font resource (the theme's <c>Medium</c>, a <see cref="FontResource"/>):
        /// its size, and the height a control adds to it.
        /// </summary>
        public const string FontSizeResource = nameof(FontResource.FontSize);
        public const string ControlHeightOffsetResource = nameof(FontResource.ControlHeightOffset);

        /// <summary>
        /// The registered name comes from the lambda rather than a string literal, so renaming the
        /// CLR property also renames the dependency property and bindings by name keep matching.
        /// The cast to object lets one expression form serve properties of any type.
        /// </summary>
        internal static readonly DependencyPropertyKey ExtraSmallKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.ExtraSmall), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.ExtraSmall));
        /// <summary>Identifies the <seealso cref="ExtraSmall"/> dependency property</summary>
        public static DependencyProperty ExtraSmallProperty = ExtraSmallKey.DependencyProperty;
        /// <summary>Gets the font size for extra small fonts.</summary>
        public double ExtraSmall => (double)GetValue(ExtraSmallProperty);

        /// <summary>
        /// Static field initialisers run in textual order, so each key must stay above the
        /// identifier field that reads its DependencyProperty; moving it below would leave that
        /// field null.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.Small), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Small));
        /// <summary>Identifies the <seealso cref="Small"/> dependency property</summary>
        public static DependencyProperty SmallProperty = SmallKey.DependencyProperty;
        /// <summary>Gets the font size for small fonts.</summary>
        public double Small => (double)GetValue(SmallProperty);

        internal static readonly DependencyPropertyKey MediumKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.Medium), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Medium));
        /// <summary>Identifies the <seealso cref="Medium"/> dependency property</summary>
        public static DependencyProperty MediumProperty = MediumKey.DependencyProperty;
        /// <summary>Gets the font size for medium fonts.</summary>
        public double Medium => (double)GetValue(MediumProperty);

        internal static readonly DependencyPropertyKey LargeKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.Large), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Large));
        /// <summary>Identifies the <seealso cref="Large"/> dependency property</summary>
        public static DependencyProperty LargeProperty = LargeKey.DependencyProperty;
        /// <summary>Gets the font size for large fonts.</summary>
        public double Large => (double)GetValue(LargeProperty);

        /// <summary>
        /// Registered as double like the others; the default must be convertible to double or
        /// registration throws when the type initialiser runs.
        /// </summary>
        internal static readonly DependencyPropertyKey CalculatorKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.Calculator), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Calculator));
        /// <summary>Identifies the <seealso cref="Calculator"/> dependency property</summary>
        public static DependencyProperty CalculatorProperty = CalculatorKey.DependencyProperty;
        /// <summary>Get the font size for calculated values on calculators like the scope controls.</summary>
        public double Calculator => (double)GetValue(CalculatorProperty);

        internal static readonly DependencyPropertyKey MeasurementsLargeKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.MeasurementsLarge), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.MeasurementsLarge));
        /// <summary>Identifies the <seealso cref="MeasurementsLarge"/> dependency property</summary>
        public static DependencyProperty MeasurementsLargeProperty = MeasurementsLargeKey.DependencyProperty;
        /// <summary>Gets the font size for large measurements elements.</summary>
        public double MeasurementsLarge => (double)GetValue(MeasurementsLargeProperty);

        /// <summary>
        /// The identifier field is spelled MeasurementsLargeMinsizeProperty while the key and
        /// registered name use MinSize, so XAML that refers to the identifier must use the
        /// lowercase spelling.
        /// </summary>
        internal static readonly DependencyPropertyKey MeasurementsLargeMinSizeKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.MeasurementsLargeMinSize), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.MeasurementsLargeMinSize));
        /// <summary>Identifies the <seealso cref="MeasurementsLargeMinSize"/> dependency property</summary>
        public static DependencyProperty MeasurementsLargeMinsizeProperty = MeasurementsLargeMinSizeKey.DependencyProperty;
        /// <summary>Gets the minimum font size for large measurements elements.</summary>
        public double MeasurementsLargeMinSize => (double)GetValue(MeasurementsLargeMinsizeProperty);

        /// <summary>
        /// The key stays internal, so only code in this assembly could call SetValue with it; to
        /// everything else the property is read-only.
        /// </summary>
        internal static readonly DependencyPropertyKey AutoCompleteListBoxKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Fonts>(@this
                    => (object)@this.AutoCompleteListBox), typeof(double), typeof(Fonts), new PropertyMetadata(Velbebex.Services.Definitions.Fonts.AutoCompleteListBox));
        /// <summary>Identifies the <seealso cref="AutoCompleteListBox"/> dependency property</summary>
        public static DependencyProperty AutoCompleteListBoxProperty = AutoCompleteListBoxKey.DependencyProperty;
        /// <summary>
        /// Gets the font size for AutoCompleteListBoxesLabels
        /// </summary>
        public double AutoCompleteListBox => (double)GetValue(AutoCompleteListBoxProperty);
    }
}
