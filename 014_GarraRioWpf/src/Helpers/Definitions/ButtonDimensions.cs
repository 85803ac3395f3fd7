/*
 * Holds a fixed set of read-only int-valued dependency properties for button, label, image, tab
 * item and expander sizes, each with a default taken from IntLookup.GetInt. Every entry repeats
 * the same three parts: an internal DependencyPropertyKey, a public DependencyProperty read from
 * that key, and a CLR getter that reads the value with GetValue. Only code holding a key can write
 * the value through SetValue, so an instance reports the metadata default unless such code has set
 * one. Static field initializers run in textual order, so each key must stay declared above the
 * field that reads its DependencyProperty.
 */
using System.Windows;
using Velbebex.MVVM.Extensions;
using ConverterSupport;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// A class to define the button dimensions.
    /// </summary>
    internal sealed class ButtonDimensions : DependencyObject
    {
        /// <summary>
        /// The registered name comes from the lambda selecting NormalHeight, so renaming the
        /// property keeps the two in step; the property type is int and the default is what
        /// IntLookup.GetInt returns for 38.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.NormalHeight), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(38)));
        /// <summary>
        /// Reads DependencyProperty off the key, which works only because NormalHeightKey is
        /// initialized on an earlier line; moved above the key, this initializer would dereference
        /// null and the type initializer would fail.
        /// </summary>
        public static DependencyProperty NormalHeightProperty = NormalHeightKey.DependencyProperty;
        /// <summary>
        /// GetValue hands back a boxed int, which the cast unboxes before it widens to the double
        /// return type, so a stored 12 reads as 12.0.
        /// </summary>
        public double NormalHeight => (int)GetValue(NormalHeightProperty);

        internal static readonly DependencyPropertyKey NormalWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.NormalWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(39)));
        public static DependencyProperty NormalWidthProperty = NormalWidthKey.DependencyProperty;
        public double NormalWidth => (int)GetValue(NormalWidthProperty);

        internal static readonly DependencyPropertyKey LargeWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.LargeWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(40)));
        public static DependencyProperty LargeWidthProperty = LargeWidthKey.DependencyProperty;

        /// <summary>
        /// Like the other double getters, the value is unboxed as int first, because the property
        /// is registered as int, not double.
        /// </summary>
        public double LargeWidth => (int)GetValue(LargeWidthProperty);
        internal static readonly DependencyPropertyKey LargeLightBoxWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.LargeLightBoxWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(41)));
        
        /// <summary>
        /// Its key is declared above the getter of LargeWidth rather than beside this field, which
        /// still satisfies the textual order this initializer needs.
        /// </summary>
        public static DependencyProperty LargeLightBoxWidthProperty = LargeLightBoxWidthKey.DependencyProperty;
        
        public double LargeLightBoxWidth => (int)GetValue(LargeLightBoxWidthProperty);

        /// <summary>
        /// Same pattern as the other widths; only the argument to IntLookup.GetInt sets it apart.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalLabelWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.NormalLabelWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(23)));
        public static DependencyProperty NormalLabelWidthProperty = NormalLabelWidthKey.DependencyProperty;
        public double NormalLabelWidth => (int)GetValue(NormalLabelWidthProperty);

        internal static readonly DependencyPropertyKey NormalImageWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.NormalImageWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(42)));
        public static DependencyProperty NormalImageWidthProperty = NormalImageWidthKey.DependencyProperty;
        public double NormalImageWidth => (int)GetValue(NormalImageWidthProperty);

        internal static readonly DependencyPropertyKey NormalImageHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.NormalImageHeight), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(43)));
        public static DependencyProperty NormalImageHeightProperty = NormalImageHeightKey.DependencyProperty;
        
        public double NormalImageHeight => (int)GetValue(NormalImageHeightProperty);

        /// <summary>
        /// SmallImageWidth passes 44, the same argument used for SmallImageHeight below.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallImageWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.SmallImageWidth), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(44)));
        public static DependencyProperty SmallImageWidthProperty = SmallImageWidthKey.DependencyProperty;
        public double SmallImageWidth => (int)GetValue(SmallImageWidthProperty);

        /// <summary>
        /// Because this default uses the same argument as SmallImageWidth, width and height start
        /// out equal until one of them is set through its key.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallImageHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.SmallImageHeight), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(44)));
        public static DependencyProperty SmallImageHeightProperty = SmallImageHeightKey.DependencyProperty;
        
        public double SmallImageHeight => (int)GetValue(SmallImageHeightProperty);

        /// <summary>
        /// Registered under the name of GuidedFlowTabItemHeight, with its default from
        /// IntLookup.GetInt(45).
        /// </summary>
        internal static readonly DependencyPropertyKey GuidedFlowTabItemHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.GuidedFlowTabItemHeight), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(45)));
        public static DependencyProperty GuidedFlowTabItemHeightProperty = GuidedFlowTabItemHeightKey.DependencyProperty;
        
        public double GuidedFlowTabItemHeight => (int)GetValue(GuidedFlowTabItemHeightProperty);

        /// <summary>
        /// Unlike the size properties above, the getter for this one returns int, so callers that
        /// need a double must convert it themselves.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.ExpanderHeight), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(8)));
        public static DependencyProperty ExpanderHeightProperty = ExpanderHeightKey.DependencyProperty;

        /// <summary>
        /// The height of the expander used.
        /// </summary>
        public int ExpanderHeight => (int)GetValue(ExpanderHeightProperty);

        /// <summary>
        /// The info variant takes its default from IntLookup.GetInt(19) and, like ExpanderHeight,
        /// is exposed as int.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderHeightWithInfoKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression((ButtonDimensions d) => d.ExpanderHeightWithInfo), typeof(int), typeof(ButtonDimensions), new PropertyMetadata(IntLookup.GetInt(19)));
        public static DependencyProperty ExpanderHeightWithInfoProperty = ExpanderHeightWithInfoKey.DependencyProperty;
        
        /// <summary>
        /// The height of the expander with info header, if used.
        /// </summary>
        public int ExpanderHeightWithInfo => (int)GetValue(ExpanderHeightWithInfoProperty);
    }
}
