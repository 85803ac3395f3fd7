#nullable enable
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// Interaction logic for InsertSectionView.xaml
/// </summary>
internal sealed partial class InsertSectionView : UserControl, IDisposable
{
	public static readonly DependencyProperty ButtonWidthProperty;

	public static readonly DependencyProperty ColumnsProperty;

	/// <summary>The disposable object that should be disposed when this object is disposed.</summary>
	private readonly CompositeDisposable disposer;

	/// <summary>
	/// Gets or sets the bindable width of every button in the inner row views.
	/// </summary>
	public int ButtonWidth
	{
		get => (int)this.GetValue(ButtonWidthProperty);
		set => this.SetValue(ButtonWidthProperty, value);
	}

	/// <summary>
	/// Gets or sets the bindable number of columns in a grid layout.
	/// This should be set to the largest number of buttons in a row.
	/// </summary>
	public int Columns
	{
		get => (int)this.GetValue(ColumnsProperty);
		set => this.SetValue(ColumnsProperty, value);
	}

	/// <summary>The <see cref="InsertSectionViewModel"/> this view is bound to.</summary>
	private InsertSectionViewModel? viewModel;

	/// <summary>
	/// The DataContextChanged subscription is owned by the disposer, so Dispose detaches the
	/// handler.
	/// </summary>
	public InsertSectionView()
	{
		this.InitializeComponent();

		// when the viewmodel is set, hold a reference for it
		CompositeDisposable newDisposer = new();

		// The subscription is made after InitializeComponent, so only later DataContext changes
		// are observed.
		newDisposer.Add(
			Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
				handler => this.DataContextChanged += handler,
				handler => this.DataContextChanged -= handler
			).Subscribe(
				args => this.OnDataContextChanged(args.Sender, args.EventArgs)
			)
		);

		this.disposer = newDisposer;
	}

	/// <summary>
	/// Registered the same way as in InsertableItemRowView, so the names follow the properties
	/// through renames.
	/// </summary>
	static InsertSectionView()
	{
		ParameterExpression control = Expression.Parameter(typeof(InsertSectionView));

		UnaryExpression buttonWidthGetter = Expression.Convert(Expression.Property(control, nameof(ButtonWidth)), typeof(object));

		// Defaults to a width of 1 until a value is bound.
		ButtonWidthProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertSectionView>(Expression.Lambda<Func<InsertSectionView, object>>(buttonWidthGetter, control)),
			typeof(int),
			typeof(InsertSectionView),
			new PropertyMetadata(1)
		);

		UnaryExpression columnsGetter = Expression.Convert(Expression.Property(control, nameof(Columns)), typeof(object));

		// Defaults to 1 column until the largest row count is bound.
		ColumnsProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<InsertSectionView>(Expression.Lambda<Func<InsertSectionView, object>>(columnsGetter, control)),
			typeof(int),
			typeof(InsertSectionView),
			new PropertyMetadata(1)
		);
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
	{
		// A null or non-matching DataContext leaves the previous view model held, so the field
		// keeps the last InsertSectionViewModel seen.
		if (args.NewValue is InsertSectionViewModel viewModel)
		{
			this.viewModel = viewModel;
		}
	}

	public void Dispose() => this.disposer?.Dispose();
}
