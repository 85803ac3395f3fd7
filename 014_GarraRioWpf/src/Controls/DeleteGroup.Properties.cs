/*
 * Declares the dependency properties that let XAML bind or style the delete group's container,
 * delete command and its parameter, automation id, corner radius, image and button sizes, and
 * selection state. A static constructor registers every property once for the type, and each CLR
 * property only forwards to GetValue and SetValue on its registered field. The touch behavior set
 * up when the template is applied reads the command and parameter through these wrappers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ConverterSupport;

using Velbebex.MVVM.Extensions;

using static GarraRio.Wpf.StyleConstants;

namespace GarraRio.Wpf.Controls {

    partial class DeleteGroup {

        /// <summary>
        /// Each field is assigned exactly once in the static constructor below, which runs before
        /// any instance or static member of the type is used.
        /// </summary>
        public static readonly DependencyProperty ContainerControlProperty;
        public static readonly DependencyProperty DeleteButtonAutomationIdProperty;
        public static readonly DependencyProperty DeleteCommandProperty;
        public static readonly DependencyProperty DeleteCommandParameterProperty;
        public static readonly DependencyProperty CornerRadiusProperty;
        public static readonly DependencyProperty ImageHeightProperty;
        public static readonly DependencyProperty ImageWidthProperty;
        public static readonly DependencyProperty DeleteButtonWidthProperty;
        public static readonly DependencyProperty IsSelectedProperty;

        /// <summary>
        /// WPF rejects a second registration of the same name for the same owner type, so all
        /// registration lives here, where it runs only once per type.
        /// </summary>
        static DeleteGroup() {
            // The name is taken from the property expression, so renaming the CLR property keeps
            // the registered name in step with it, which XAML binding by name relies on.
            // Properties registered without metadata default to null for reference types and to
            // the type default otherwise.
            ContainerControlProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ContainerControl),
                    typeof(UserControl),
                    typeof(DeleteGroup));

            DeleteButtonAutomationIdProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteButtonAutomationId),
                    typeof(string),
                    typeof(DeleteGroup));

            DeleteCommandProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteCommand),
                    typeof(ICommand),
                    typeof(DeleteGroup));

            DeleteCommandParameterProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteCommandParameter),
                    typeof(object),
                    typeof(DeleteGroup));

            // The default is the shared large corner radius from the style constants, applied
            // uniformly to all four corners.
            CornerRadiusProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.CornerRadius),
                    typeof(CornerRadius),
                    typeof(DeleteGroup),
                    new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusLarge)));

            // Height, width and button width default to InvalidValue rather than to a size, so an
            // unset property reads back as InvalidValue.
            ImageHeightProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ImageHeight),
                    typeof(double),
                    typeof(DeleteGroup),
                    new UIPropertyMetadata(InvalidValue));

            ImageWidthProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.ImageWidth),
                    typeof(double),
                    typeof(DeleteGroup),
                    new UIPropertyMetadata(InvalidValue));

            DeleteButtonWidthProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.DeleteButtonWidth),
                    typeof(double),
                    typeof(DeleteGroup),
                    new UIPropertyMetadata(InvalidValue));

            IsSelectedProperty =
                DependencyProperty.Register(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<DeleteGroup>(x => x.IsSelected),
                    typeof(bool),
                    typeof(DeleteGroup),
                    new UIPropertyMetadata(false));
        }

        /// <summary>
        /// These wrappers hold no logic because bindings, styles and animations call SetValue
        /// directly and skip the setters, so any validation or change reaction must go into
        /// property metadata.
        /// </summary>
        public UserControl ContainerControl {
            get => (UserControl)GetValue(ContainerControlProperty);
            set => SetValue(ContainerControlProperty, value);
        }

        public string DeleteButtonAutomationId {
            get => (string)GetValue(DeleteButtonAutomationIdProperty);
            set => SetValue(DeleteButtonAutomationIdProperty, value);
        }

        public ICommand DeleteCommand {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        /// <summary>
        /// The parameter is passed uncast, so any object, including null, reaches the command.
        /// </summary>
        public object DeleteCommandParameter {
            get => GetValue(DeleteCommandParameterProperty);
            set => SetValue(DeleteCommandParameterProperty, value);
        }

        public CornerRadius CornerRadius {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double ImageHeight {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public double ImageWidth {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double DeleteButtonWidth {
            get => (double)GetValue(DeleteButtonWidthProperty);
            set => SetValue(DeleteButtonWidthProperty, value);
        }

        public bool IsSelected {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
