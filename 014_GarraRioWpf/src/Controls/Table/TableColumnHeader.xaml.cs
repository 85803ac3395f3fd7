/*
 * Shows a table column's header text. Setting HeaderText, directly or through a binding, fires
 * UpdateHeaderText, which copies the string into the HeaderTextBlock element defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Velbebex.Common.Types.DataPresentation;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Table
{
    /// <summary>
    /// Implements the appearance of a column header for usage in DataGrid.
    /// </summary>
    internal sealed partial class TableColumnHeader : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// The text shown in the header
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<TableColumnHeader>(header => header.HeaderText), typeof(string), typeof(TableColumnHeader),
                new PropertyMetadata(UpdateHeaderText));

        /// <summary>
        /// WPF calls this only when the value actually changes. A null new value fails the string
        /// pattern, so the text block keeps its previous text.
        /// </summary>
        private static void UpdateHeaderText(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is TableColumnHeader tableColumnHeader && e.NewValue is string headerText)
            {
                tableColumnHeader.HeaderTextBlock.Text = headerText;
            }
        }

        public string HeaderText
        {
            // Bindings and XAML set the property through SetValue directly and bypass these
            // accessors, so any reaction to changes belongs in UpdateHeaderText.
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        #endregion

        #region Constructors

        public TableColumnHeader()
        {
            // Builds the XAML tree, which creates the HeaderTextBlock that the change callback
            // writes to.
            this.InitializeComponent();
        }

        #endregion
    }
}
