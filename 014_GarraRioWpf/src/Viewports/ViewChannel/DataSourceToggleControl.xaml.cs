/*
 * Registers three WPF dependency properties on this control and exposes them as CLR properties:
 * ToggleItems (a collection of toggle item view models), Columns (an int defaulting to 5) and
 * Title (a string). The static constructor builds a one-parameter lambda over each property's
 * getter. It passes that lambda to GetPropertyNameFromTypedExpression to get the name given to
 * DependencyProperty.Register. Each CLR wrapper then reads and writes through GetValue and
 * SetValue on the matching field.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Disposables;
using System.Windows;
using NorleFen;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DataSourceToggleControl.xaml
/// </summary>
internal sealed partial class DataSourceToggleControl
{
    /// <summary>
    /// Assigned only in the static constructor, before any instance exists, so the wrappers below
    /// never see an unregistered property.
    /// </summary>
    private static readonly DependencyProperty ColumnsProperty;

    private static readonly DependencyProperty TitleProperty;

    private static readonly DependencyProperty ToggleItemsProperty;


    static DataSourceToggleControl()
    {
        ParameterExpression toggleItemsControl = Expression.Parameter(typeof(DataSourceToggleControl));

        // The getter is looked up by its accessor name, so renaming the property makes GetMethod
        // return null and Expression.Property throw while the type is being initialized.
        MemberExpression toggleItemsGetter = Expression.Property(toggleItemsControl, typeof(DataSourceToggleControl).GetMethod("get_ToggleItems"));

        ToggleItemsProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(Expression.Lambda<Func<DataSourceToggleControl, object>>(toggleItemsGetter, toggleItemsControl)), typeof(ObservableCollection<DataSourceToggleItemViewModel>), typeof(DataSourceToggleControl));
        var columnsControl = Expression.Parameter(typeof(DataSourceToggleControl));

        MemberExpression columnsGetter = Expression.Property(columnsControl, typeof(DataSourceToggleControl).GetMethod("get_Columns"));

        // Columns returns int, a value type, so the getter must be boxed to object; otherwise
        // Expression.Lambda rejects the body for Func<DataSourceToggleControl, object>.
        var boxedColumnsGetter = Expression.Convert(columnsGetter, typeof(object));
        // With no value set, Columns reads as 5.
        ColumnsProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(Expression.Lambda<Func<DataSourceToggleControl, object>>(boxedColumnsGetter, columnsControl)), typeof(int), typeof(DataSourceToggleControl), new PropertyMetadata(5));
        ParameterExpression titleControl = Expression.Parameter(typeof(DataSourceToggleControl));

        MemberExpression titleGetter = Expression.Property(titleControl, typeof(DataSourceToggleControl).GetMethod("get_Title"));

        TitleProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<DataSourceToggleControl>(Expression.Lambda<Func<DataSourceToggleControl, object>>(titleGetter, titleControl)), typeof(string), typeof(DataSourceToggleControl));
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DataSourceToggleControl" />
    /// class.
    /// </summary>
    public DataSourceToggleControl() => this.InitializeComponent();

    /// <summary>
    /// Gets or sets the columns.
    /// </summary>
    /// <value>
    /// The columns.
    /// </value>
    public int Columns
    {
        // The unboxing cast holds because the property is registered as int with a non-null
        // default.
        get => (int)this.GetValue(ColumnsProperty);
        set => this.SetValue(ColumnsProperty, value);
    }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    public string Title
    {
        // Registered without metadata, so Title reads null until it is set.
        get => (string)this.GetValue(TitleProperty);
        set => this.SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Gets or sets the toggle items.
    /// </summary>
    /// <value>
    /// The toggle items.
    /// </value>
    public ObservableCollection<DataSourceToggleItemViewModel> ToggleItems
    {
        // Also registered without metadata, so this returns null until a collection is assigned.
        get => (ObservableCollection<DataSourceToggleItemViewModel>)this.GetValue(ToggleItemsProperty);
        set => this.SetValue(ToggleItemsProperty, value);
    }
}
