using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    ///     Interaction logic for ToolbarImageButtonView.xaml
    /// </summary>
    internal sealed partial class ToolbarImageButtonView : UserControl
    {
        /// <summary>
        /// The value is stored as object with no type check, so any image value the template can
        /// use may be bound here.
        /// </summary>
        public object ImageSource
        {
            get => GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// This wrapper is named TooltipText, but its property is registered under the wrapper's
        /// name through TooltipProperty. Bindings must therefore use TooltipText.
        /// </summary>
        public string TooltipText
        {
            get => (string)GetValue(TooltipProperty);
            set => SetValue(TooltipProperty, value);
        }

        public string AutomationId
        {
            get => (string)GetValue(AutomationIdProperty);
            set => SetValue(AutomationIdProperty, value);
        }

        /// <summary>
        /// The wrapper casts to bool, and bool defaults to false when registered without metadata.
        /// An unset button therefore reads as not enabled.
        /// </summary>
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public ICommand ActionCommand
        {
            get => (ICommand)GetValue(ActionCommandProperty);
            set => SetValue(ActionCommandProperty, value);
        }

        /// <summary>
        ///     Dependency property for the image displayed on the button.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty;

        /// <summary>
        ///     Dependency property for the tooltip displayed when mousing over the button.
        /// </summary>
        public static readonly DependencyProperty TooltipProperty;

        /// <summary>
        /// Dependency property for the AutomationId used by the interface automation system.
        /// </summary>
        public static readonly DependencyProperty AutomationIdProperty;

        /// <summary>
        ///     Dependency property for whether the button is enabled or not.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty;


        /// <summary>
        ///     Dependency property for the command that will be invoked when this button is clicked.
        /// </summary>
        public static readonly DependencyProperty ActionCommandProperty;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ToolbarImageButtonView"/> class.
        /// </summary>
        public ToolbarImageButtonView()
        {
            // InitializeComponent loads the markup for this control and sets the Root name used
            // inside it.
            InitializeComponent();
        }

        /// <summary>
        /// The static constructor fills the readonly property fields. It runs before any instance
        /// is created, so every property is registered before InitializeComponent runs.
        /// </summary>
        static ToolbarImageButtonView()
        {
            // Each property is registered under the name taken from its CLR wrapper, so renaming a
            // wrapper renames the registered property. Bindings in XAML then have to follow the
            // new name.
            ImageSourceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(c => c.ImageSource), typeof(object), typeof(ToolbarImageButtonView));
            TooltipProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(c => c.TooltipText), typeof(string), typeof(ToolbarImageButtonView));
            AutomationIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(c => c.AutomationId), typeof(string), typeof(ToolbarImageButtonView));
            EnabledProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(c => c.Enabled), typeof(bool), typeof(ToolbarImageButtonView));
            ActionCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolbarImageButtonView>(c => c.ActionCommand), typeof(ICommand), typeof(ToolbarImageButtonView));
        }
    }
}
