/*
 * Code-behind for a WPF user control that adds one bindable boolean, ShowLabel, which defaults to
 * true.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Display
{
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Velbebex.MVVM.Extensions;

    /// <summary>
    /// Interaction logic for SerialDecodingTableContentsView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingTableContentsView : UserControl
    {
        /// <summary>
        /// Takes the registered name from the ShowLabel lambda rather than a string literal, and
        /// sets the default to true through PropertyMetadata.
        /// </summary>
        public static readonly DependencyProperty ShowLabelProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<SerialDecodingTableContentsView>(
                    v => v.ShowLabel),
                typeof(bool),
                typeof(SerialDecodingTableContentsView),
                new PropertyMetadata(true));

        public SerialDecodingTableContentsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// WPF bindings and styles read and write ShowLabelProperty directly without calling this
        /// wrapper, so logic added here would be skipped.
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                return (bool)this.GetValue(ShowLabelProperty);
            }

            set
            {
                this.SetValue(ShowLabelProperty, value);
            }
        }
    }
}
