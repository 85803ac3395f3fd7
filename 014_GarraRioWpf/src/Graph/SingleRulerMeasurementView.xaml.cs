/*
 * Binds the ruler's three value boxes to a SingleRulerMeasurementViewModel in code whenever the
 * DataContext changes, and clears those bindings on unload. The difference box shows Diff one-way.
 * Each of the two calculator boxes gets the shared Range and its own value, First or Second.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Helpers.Converters.MeasurementGrid;
using Velbebex.ViewModels.Graph;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.MVVM.Extensions;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.Windows.Shapes;

namespace GarraRio.Wpf.Graph
{
    /// <summary>
    /// Interaction logic for SingleRulerMeasurementView.xaml
    /// </summary>
    internal sealed partial class SingleRulerMeasurementView : UserControl, IComponentConnector
    {
        public SingleRulerMeasurementView()
        {
            // InitializeComponent creates the named elements DiffValue, FirstValue and SecondValue
            // that both handlers bind and clear.
            InitializeComponent();
            Unloaded += OnUnloaded;

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Detaches both handlers and clears the five bindings made in OnDataContextChanged;
        /// because the handlers are attached only in the constructor, a DataContext change after
        /// this no longer rebinds the boxes.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataContextChanged -= OnDataContextChanged;
            Unloaded -= OnUnloaded;

            BindingOperations.ClearBinding(DiffValue, EngineeringTextBox.TextBoxValueProperty);
            BindingOperations.ClearBinding(FirstValue, CalculatorTextBox.RangeSourceProperty);
            BindingOperations.ClearBinding(FirstValue, CalculatorTextBox.ValueSourceProperty);
            BindingOperations.ClearBinding(SecondValue, CalculatorTextBox.ValueSourceProperty);
            BindingOperations.ClearBinding(SecondValue, CalculatorTextBox.RangeSourceProperty);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including null, returns here and leaves bindings set earlier
            // in place.
            if (!(e.NewValue is SingleRulerMeasurementViewModel viewModel)) return;

            // Each binding names the view model as its explicit Source rather than using the
            // inherited DataContext, so this handler must rerun on every change; SetBinding
            // replaces an earlier binding on the same property.
            BindingOperations.SetBinding(DiffValue, EngineeringTextBox.TextBoxValueProperty, new Binding
            {
                Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Diff)),
                Source = viewModel,
                Converter = new RulerLabelConverter(),
                Mode = BindingMode.OneWay
            });
            // Both calculator boxes bind the same Range, and each is paired with its own value.
            BindingOperations.SetBinding(FirstValue, CalculatorTextBox.RangeSourceProperty, new Binding { Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Range)), Source = viewModel });
            BindingOperations.SetBinding(FirstValue, CalculatorTextBox.ValueSourceProperty, new Binding { Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.First)), Source = viewModel });
            BindingOperations.SetBinding(SecondValue, CalculatorTextBox.ValueSourceProperty, new Binding { Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Second)), Source = viewModel });
            BindingOperations.SetBinding(SecondValue, CalculatorTextBox.RangeSourceProperty, new Binding { Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SingleRulerMeasurementViewModel>(x => x.Range)), Source = viewModel });
        }
    }
}
