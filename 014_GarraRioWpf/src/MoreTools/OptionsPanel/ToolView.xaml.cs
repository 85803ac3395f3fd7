/*
 * Wraps an inner ToolButton in a user control and exposes its command, icon id and label id as
 * dependency properties, so they can be set or bound on this control instead. Each of those three
 * properties has a change callback that copies the new value onto ToolButton, so the button is
 * updated only when a value actually changes here. BetaIconVisible is kept on this control alone
 * and reads as Hidden until set.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    internal sealed partial class ToolView : UserControl
    {
        /// <summary>
        /// The registered name is read from the lambda, so it stays equal to the CLR wrapper's
        /// name, which WPF markup and bindings rely on to find the property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.Command), 
                typeof(ICommand), 
                typeof(ToolView),
                new FrameworkPropertyMetadata(OnCommandChanged));

        public static readonly DependencyProperty IconResourceIdProperty
            = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.IconResourceId), 
                typeof(string), 
                typeof(ToolView),
                new FrameworkPropertyMetadata(OnIconResourceIdChanged));

        public static readonly DependencyProperty LabelResourceIdProperty
            = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.LabelResourceId), 
                typeof(string), 
                typeof(ToolView),
                new FrameworkPropertyMetadata(OnLabelResourceIdChanged));

        /// <summary>
        /// No change callback here: unlike the other three, this value is not pushed to ToolButton,
        /// and when unset it reads as Hidden.
        /// </summary>
        public static readonly DependencyProperty BetaIconVisibleProperty
            = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolView>(view => view.BetaIconVisible), 
                typeof(Visibility), 
                typeof(ToolView), 
                new FrameworkPropertyMetadata(Visibility.Hidden));
        
        public ToolView()
        {
            InitializeComponent();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string IconResourceId
        {
            get => (string)GetValue(IconResourceIdProperty);
            set => SetValue(IconResourceIdProperty, value);
        }

        public string LabelResourceId
        {
            get => (string)GetValue(LabelResourceIdProperty);
            set => SetValue(LabelResourceIdProperty, value);
        }

        public Visibility BetaIconVisible
        {
            get => (Visibility)GetValue(BetaIconVisibleProperty);
            set => SetValue(BetaIconVisibleProperty, value);
        }

        /// <summary>
        /// Runs after the new value is stored, so view.Command equals e.NewValue; the null default
        /// never triggers it, so ToolButton keeps its own command until one is set here.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToolView view)
            {
                view.ToolButton.Command = view.Command;
            }
        }
        
        /// <summary>
        /// Same forwarding pattern for the icon id; the type check only narrows d, since this
        /// callback is registered for ToolView alone.
        /// </summary>
        private static void OnIconResourceIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToolView view)
            {
                view.ToolButton.IconResourceId = view.IconResourceId;
            }
        }

        private static void OnLabelResourceIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToolView view)
            {
                view.ToolButton.LabelResourceId = view.LabelResourceId;
            }
        }
    }
}
