/*
 * Exposes the sizes of an up-down group as read-only dependency properties so that XAML can bind
 * to them. Each property is registered with a default, taken from the same-named definitions class
 * in Velbebex.Services or, for the lozenge margin, built from corner radii. Each has only a
 * getter. The keys are internal, so only code in this assembly can change a value, through
 * SetValue on the key; everything else sees the registered defaults.
 */
using System.Windows;

namespace GarraRio.Wpf.Helpers.Definitions
{
    using System.Linq.Expressions;

    using ConverterSupport;

    using Velbebex.MVVM.Extensions;

    /// <summary>
    /// Deriving from DependencyObject supplies GetValue and per-instance storage; an instance with
    /// no local values returns each property's metadata default.
    /// </summary>
    internal sealed class UpDownGroupDimensions : DependencyObject
    {
        #region NormalHeight

        /// <summary>
        /// The name comes from the property expression, so renaming NormalHeight renames the
        /// registration with it. The default must already be an int, because registration rejects a
        /// default whose type does not match the property type.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalHeightKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.NormalHeight)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalHeight));

        /// <summary>
        /// Static initializers run in the order written, so this field must stay below its key;
        /// moved above it, the field would read a null key and type initialization would fail.
        /// </summary>
        public static DependencyProperty NormalHeightProperty = NormalHeightKey.DependencyProperty;

        public int NormalHeight
        {
            // The cast holds because the property is registered as int, so only int values can be
            // stored.
            get { return (int)(GetValue(NormalHeightProperty)); }
        }

        #endregion

        #region SmallHeight

        /// <summary>
        /// Same pattern as NormalHeight: each region pairs an internal key, a public identifier
        /// taken from that key and a getter, in that declaration order.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallHeightKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.SmallHeight)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallHeight));

        public static DependencyProperty SmallHeightProperty = SmallHeightKey.DependencyProperty;

        public int SmallHeight
        {
            get { return (int)(GetValue(SmallHeightProperty)); }
        }

        #endregion

        #region NormalWidth

        internal static readonly DependencyPropertyKey NormalWidthKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.NormalWidth)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalWidth));

        public static DependencyProperty NormalWidthProperty = NormalWidthKey.DependencyProperty;

        public int NormalWidth
        {
            get { return (int)(GetValue(NormalWidthProperty)); }
        }

        #endregion

        #region NormalInternalWidth

        internal static readonly DependencyPropertyKey NormalInternalWidthKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.NormalInternalWidth)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalInternalWidth));

        public static DependencyProperty NormalInternalWidthProperty = NormalInternalWidthKey.DependencyProperty;
        public int NormalInternalWidth
        {
            get { return (int)(GetValue(NormalInternalWidthProperty)); }
        }

        #endregion

        #region SmallImageHeightAndWidth

        internal static readonly DependencyPropertyKey SmallImageHeightAndWidthKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.SmallImageHeightAndWidth)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallImageHeightAndWidth));

        public static DependencyProperty SmallImageHeightAndWidthProperty = SmallImageHeightAndWidthKey.DependencyProperty;

        public int SmallImageHeightAndWidth
        {
            get { return (int)(GetValue(SmallImageHeightAndWidthProperty)); }
        }

        #endregion

        #region SmallLabelHeight

        internal static readonly DependencyPropertyKey SmallLabelHeightKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.SmallLabelHeight)), typeof(int), typeof(UpDownGroupDimensions), new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallLabelHeight));

        public static DependencyProperty SmallLabelHeightProperty = SmallLabelHeightKey.DependencyProperty;

        public int SmallLabelHeight
        {
            get { return (int)(GetValue(SmallLabelHeightProperty)); }
        }

        #endregion

        #region VirtualLozengeInternalMargin

        /// <summary>
        /// The margin takes the normal corner radius on its left and right and a lookup value on
        /// top and bottom; Thickness is a struct, so each read unboxes its own copy of the default.
        /// </summary>
        internal static readonly DependencyPropertyKey VirtualLozengeInternalMarginKey = DependencyProperty.RegisterReadOnly((ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(m => m.VirtualLozengeInternalMargin)), typeof(Thickness), typeof(UpDownGroupDimensions), new PropertyMetadata(new Thickness(CornerRadii.CornerRadiusNormal, IntLookup.bqz(3), CornerRadii.CornerRadiusNormal, IntLookup.bqz(3))));

        public static DependencyProperty VirtualLozengeInternalMarginProperty = VirtualLozengeInternalMarginKey.DependencyProperty;

        public Thickness VirtualLozengeInternalMargin
        {
            get { return (Thickness)(GetValue(VirtualLozengeInternalMarginProperty)); }
        }

        #endregion
    }
}
