/*
 * Makes a toggle button whose click runs one bound command, passing it one of two parameters
 * chosen by the button's current IsChecked value. The click override skips the inherited toggle
 * logic, so the button reports its state rather than changing it. The other dependency properties
 * hold paired checked and unchecked content and brushes, a disabled brush and an automation id.
 * Nothing in this class reads them, so only outside readers give them any effect.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class PlaybackButton : System.Windows.Controls.Primitives.ToggleButton
    {                
        /// <summary>
        /// The automation id is set as a local value, so a style setter cannot replace it, but an
        /// attribute or binding on the instance, applied after construction, can.
        /// </summary>
        public PlaybackButton()
        {
            ToggleLabelAutomationId = "ButtonToggleLabel";
        }

        /// <summary>
        /// base.OnClick is not called, so a click does not flip IsChecked, raise the Click event or
        /// run the inherited Command; IsChecked changes only when something else sets it.
        /// </summary>
        protected override void OnClick()
        {
            // IsChecked is a nullable bool, so only true picks CheckedCommandParameter, and false
            // and null (indeterminate) both pick UncheckedCommandParameter; for example, IsChecked
            // false with an unchecked parameter of "A" sends "A".
            var parameter = IsChecked == true ? CheckedCommandParameter : UncheckedCommandParameter;
            // A null ToggleCommand makes this comparison null != true, so the method returns here;
            // a command that refuses the chosen parameter also ends the click.
            if (ToggleCommand?.CanExecute(parameter) != true) return;

            // The command gets the parameter that matches the current checked state.
            ToggleCommand?.Execute(parameter);
        }

        /// <summary>
        /// Each property name is read from a lambda over its CLR wrapper, so the registered name
        /// follows the wrapper if it is renamed.
        /// </summary>
        public static DependencyProperty ToggleCommandProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.ToggleCommand), 
            typeof(ICommand), typeof(PlaybackButton));
        public ICommand ToggleCommand
        {
            get => (ICommand)GetValue(ToggleCommandProperty);
            set => SetValue(ToggleCommandProperty, value);
        }

        public static DependencyProperty CheckedCommandParameterProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.CheckedCommandParameter),
            typeof(object), typeof(PlaybackButton));
        public object CheckedCommandParameter
        {
            get => GetValue(CheckedCommandParameterProperty);
            set => SetValue(CheckedCommandParameterProperty, value);
        }

        /// <summary>
        /// Only the two content properties carry a metadata default; the brush, parameter and
        /// command properties fall back to null.
        /// </summary>
        public static DependencyProperty CheckedContentProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.CheckedContent),
            typeof(object), typeof(PlaybackButton), new FrameworkPropertyMetadata(""));
        public object CheckedContent
        {
            get => GetValue(CheckedContentProperty);
            set => SetValue(CheckedContentProperty, value);
        }

        public static DependencyProperty CheckedBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.CheckedBrush),
            typeof(Brush), typeof(PlaybackButton));
        public Brush CheckedBrush
        {
            get => (Brush)GetValue(CheckedBrushProperty);
            set => SetValue(CheckedBrushProperty, value);
        }

        public static DependencyProperty UncheckedCommandParameterProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.UncheckedCommandParameter),
            typeof(object), typeof(PlaybackButton));
        public object UncheckedCommandParameter
        {
            get => GetValue(UncheckedCommandParameterProperty);
            set => SetValue(UncheckedCommandParameterProperty, value);
        }

        public static DependencyProperty UncheckedContentProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.UncheckedContent),
            typeof(object), typeof(PlaybackButton), new FrameworkPropertyMetadata(""));
        public object UncheckedContent
        {
            get => GetValue(UncheckedContentProperty);
            set => SetValue(UncheckedContentProperty, value);
        }

        public static DependencyProperty UncheckedBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.UncheckedBrush),
            typeof(Brush), typeof(PlaybackButton));
        public Brush UncheckedBrush
        {
            get => (Brush)GetValue(UncheckedBrushProperty);
            set => SetValue(UncheckedBrushProperty, value);
        }

        public static DependencyProperty ToggleLabelAutomationIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.ToggleLabelAutomationId),
            typeof(string), typeof(PlaybackButton));
        public string ToggleLabelAutomationId
        {
            get => (string)GetValue(ToggleLabelAutomationIdProperty);
            set => SetValue(ToggleLabelAutomationIdProperty, value);
        }

        public static DependencyProperty DisabledBrushProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaybackButton>(x => x.DisabledBrush),
            typeof(Brush), typeof(PlaybackButton));
        public Brush DisabledBrush
        {
            get => (Brush)GetValue(DisabledBrushProperty);
            set => SetValue(DisabledBrushProperty, value);
        }
    }
}
