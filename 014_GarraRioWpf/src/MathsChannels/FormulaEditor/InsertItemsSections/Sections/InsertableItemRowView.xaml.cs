#nullable enable
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// Interaction logic for InsertableItemRowView.xaml
/// </summary>
internal sealed partial class InsertableItemRowView : UserControl
{
	public static readonly DependencyProperty ButtonWidthProperty;

	public static readonly DependencyProperty ColumnsProperty;

	/// <summary>
	/// Gets or sets the bindable width of every button in the row view.
	/// </summary>
	public int ButtonWidth
	{
		get => (int)this.GetValue(ButtonWidthProperty);
		set => this.SetValue(ButtonWidthProperty, value);
	}

	/// <summary>
	/// Gets or sets the bindable number of columns in a grid layout.
	/// This should be set to the number of buttons if all buttons were placed in a single row.
	/// </summary>
	public int Columns
	{
		get => (int)this.GetValue(ColumnsProperty);
		set => this.SetValue(ColumnsProperty, value);
	}

	public InsertableItemRowView() => this.InitializeComponent();

	/// <summary>
	/// Property names are read from typed lambdas rather than string literals, so renaming
	/// ButtonWidth or Columns renames the registered dependency property too.
	/// </summary>
	static InsertableItemRowView()
	{
		// One parameter expression serves both getter lambdas.
		ParameterExpression control = Expression.Parameter(typeof(InsertableItemRowView));

		// The int getter is boxed to object because the lambda type returns object.
		UnaryExpression buttonWidthGetter = Expression.Convert(Expression.Property(control, nameof(ButtonWidth)), typeof(object));

		// Default is 1, so an unbound row view lays out buttons 1 wide.
		ButtonWidthProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertableItemRowView>(Expression.Lambda<Func<InsertableItemRowView, object>>(buttonWidthGetter, control)),
			typeof(int),
			typeof(InsertableItemRowView),
			new PropertyMetadata(1)
		);

		UnaryExpression columnsGetter = Expression.Convert(Expression.Property(control, nameof(Columns)), typeof(object));

		// Default of 1 column keeps the grid valid until a real count is bound.
		ColumnsProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertableItemRowView>(Expression.Lambda<Func<InsertableItemRowView, object>>(columnsGetter, control)),
			typeof(int),
			typeof(InsertableItemRowView),
			new PropertyMetadata(1)
		);
	}
}
