/*
 * Publishes layout margins and paddings as read-only dependency properties that XAML can bind to.
 * For each value, a key is registered through RegisterReadOnly and kept internal, the public
 * identifier is taken from that key, and a getter reads it back with GetValue. Nothing in this
 * class sets the values, so every instance reports the registered defaults. The three int margins
 * and ExpanderMargin copy their defaults from Velbebex.Services.Definitions.Margins, while the
 * last two thicknesses are fixed here.
 */
using System.Linq.Expressions;
using System.Windows;
using Velbebex.MVVM;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// Deriving from DependencyObject supplies the GetValue the getters rely on; with no value set,
    /// it returns the default from the property's metadata.
    /// </summary>
    internal sealed class Margins : DependencyObject
    {
        /// <summary>
        /// The registered type is int, so the default from Velbebex.Services.Definitions.Margins must
        /// be an int; a double default would make registration throw when the type initialiser
        /// runs.
        /// </summary>
        internal static readonly DependencyPropertyKey ExtraLargeMarginKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.ExtraLargeMargin), typeof(int), typeof(Margins), new PropertyMetadata(Velbebex.Services.Definitions.Margins.ExtraLargeMargin));
        /// <summary>
        /// Static field initialisers run in textual order, so this line must stay after its key;
        /// moved above it, the key would still be null and type initialisation would fail.
        /// </summary>
        public static DependencyProperty ExtraLargeMarginProperty = ExtraLargeMarginKey.DependencyProperty;
        /// <summary>
        /// The cast unboxes the stored default, so it only succeeds if that default was boxed as an
        /// int, as the registered type requires.
        /// </summary>
        public int ExtraLargeMargin => (int)GetValue(ExtraLargeMarginProperty);

        internal static readonly DependencyPropertyKey LargeMarginKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.LargeMargin), typeof(int), typeof(Margins), new PropertyMetadata(Velbebex.Services.Definitions.Margins.LargeMargin));
        public static DependencyProperty LargeMarginProperty = LargeMarginKey.DependencyProperty;
        public int LargeMargin => (int)GetValue(LargeMarginProperty);

        internal static readonly DependencyPropertyKey NormalMarginKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.NormalMargin), typeof(int), typeof(Margins), new PropertyMetadata(Velbebex.Services.Definitions.Margins.NormalMargin));
        public static DependencyProperty NormalMarginProperty = NormalMarginKey.DependencyProperty;
        public int NormalMargin => (int)GetValue(NormalMarginProperty);

        /// <summary>
        /// This property is registered as Thickness, so the shared ExpanderMargin default must be a
        /// Thickness rather than a number.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderMarginKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.ExpanderMargin), typeof(Thickness), typeof(Margins), new PropertyMetadata(Velbebex.Services.Definitions.Margins.ExpanderMargin));
        public static DependencyProperty ExpanderMarginProperty = ExpanderMarginKey.DependencyProperty;
        public Thickness ExpanderMargin => (Thickness)GetValue(ExpanderMarginProperty);

        /// <summary>
        /// Unlike the margins above, this default is fixed here rather than taken from
        /// Velbebex.Services.Definitions.Margins, so changing the shared definitions leaves it
        /// unchanged. The Thickness order is left, top, right, bottom, giving 21 on top and 3 on
        /// the other sides.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderHeaderBottomMarginKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.ExpanderHeaderBottomMargin), typeof(Thickness), typeof(Margins), new PropertyMetadata(new Thickness(3, 21, 3, 3)));
        public static DependencyProperty ExpanderHeaderBottomMarginProperty = ExpanderHeaderBottomMarginKey.DependencyProperty;
        /// <summary>
        /// Thickness is a struct, so callers get a copy, and changing its sides does not alter the
        /// registered default.
        /// </summary>
        public Thickness ExpanderHeaderBottomMargin => (Thickness)GetValue(ExpanderHeaderBottomMarginProperty);

        /// <summary>
        /// The Thickness order is left, top, right, bottom: 34 on the left and right, and 9 on the
        /// top and bottom.
        /// </summary>
        internal static readonly DependencyPropertyKey OptionsPanelMarginsKey =
            DependencyProperty.RegisterReadOnly(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Margins>(@this
                    => (object)@this.OptionsPanelMargins), typeof(Thickness), typeof(Margins), new PropertyMetadata(new Thickness(34, 9, 34, 9)));
        public static readonly DependencyProperty OptionsPanelMarginsProperty = OptionsPanelMarginsKey.DependencyProperty;
        /// <summary>
        /// Reads the fixed default above unless something holding the internal key has set a value
        /// on this instance.
        /// </summary>
        public Thickness OptionsPanelMargins => (Thickness)GetValue(OptionsPanelMarginsProperty);
    }
}
