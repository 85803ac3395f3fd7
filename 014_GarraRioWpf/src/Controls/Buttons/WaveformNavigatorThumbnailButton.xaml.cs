/*
 * Defines a button that carries a selection flag, a drawing size, a position and a buffer title as
 * bindable dependency properties. Each property is registered under the name read from a lambda
 * over its own CLR wrapper, so the registered name follows the wrapper's name. Only a change of
 * Size acts on the control: its callback copies the width and height onto the button's own Width
 * and Height. The other three properties just store their values.
 */
using System;
using System.Windows;
using Velbebex.MVVM.Extensions;
using Size = Velbebex.Common.Types.Drawing.Size;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class WaveformNavigatorThumbnailButton : System.Windows.Controls.Button
    {
        #region Static Methods.
        /// <summary>
        /// Registered only as the change callback of SizeProperty. A null or differently typed new
        /// value leaves Width and Height as they were.
        /// </summary>
        private static void OnSizeOrPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is WaveformNavigatorThumbnailButton button) ||
                !(e.NewValue is Velbebex.Common.Types.Drawing.Size size))
            {
                return;
            }

            // A size of 120 by 40 sets Width to 120 and Height to 40, so the layout size follows
            // the bound property.
            button.Width = size.Width;
            button.Height = size.Height;
        }
        #endregion // Static Methods.


        #region Dependency Properties.
        /// <summary>
        /// It is registered without metadata, so the bool default is false until it is set.
        /// </summary>
        public static DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(
                button => button.IsSelected),
            typeof(bool),
            typeof(WaveformNavigatorThumbnailButton));

        public static DependencyProperty SizeProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(
                button => button.Size),
            typeof(Size),
            typeof(WaveformNavigatorThumbnailButton),
            new PropertyMetadata(OnSizeOrPositionChanged));

        /// <summary>
        /// Position has no change callback, so setting it does not touch the layout here.
        /// </summary>
        public static DependencyProperty PositionProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(
                button => button.Position),
            typeof(Point),
            typeof(WaveformNavigatorThumbnailButton));

        public static DependencyProperty BufferTitleProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(
                button => button.BufferTitle),
            typeof(string),
            typeof(WaveformNavigatorThumbnailButton));
        #endregion // Dependency Properties.
        
        
        #region Properties.
        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// The wrapper goes only through GetValue and SetValue, so bindings and code see the same
        /// stored value.
        /// </summary>
        public Size Size
        {
            get => (Size) GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
        
        public Point Position
        {
            get => (Point) GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
        
        public String BufferTitle
        {
            get => (String) GetValue(BufferTitleProperty);
            set => SetValue(BufferTitleProperty, value);
        }
        #endregion // Properties.
    }
}
