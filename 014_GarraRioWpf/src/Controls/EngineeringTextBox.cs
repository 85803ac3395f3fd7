/*
 * Turns a TextBox into an editor for an engineering-number property of a view model. The binding
 * written on TextBoxValue is only read as a template: OnLoaded copies its path, mode and converter
 * into new bindings. Text is bound straight to the view model through a significant-figures
 * converter and a validation rule. A FreezableProxy mirrors the same property and feeds the rule's
 * BindableValue through the original converter. A data-context change and Loaded both run
 * OnLoaded, and Unloaded disposes its subscriptions. Typed text reaches the source on Enter, on
 * lost focus, or about four seconds after the last other key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using NorleFen.IoC;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive;
using System.Windows.Input;
using GarraRio.Wpf.Helpers;
using Velbebex.MVVM.Base;
using ConverterSupport;

namespace GarraRio.Wpf.Controls
{
    internal sealed class EngineeringTextBox : TextBox
    {
        /// <summary>
        /// Holds the Rx subscriptions made in OnLoaded; it is cleared on Unloaded and when a new
        /// view model replaces an old one.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();
        /// <summary>
        /// Observable.Interval is cold, so each Subscribe in OnLoaded starts its own 10 ms tick,
        /// delivered on the main scheduler so the handler can touch the binding.
        /// </summary>
        private readonly IObservable<long> errorCheckTimer = Observable.Interval(TimeSpan.FromMilliseconds(10)).ObserveOn(Synchronizer.MainScheduler);
        private ViewModelBase? viewModel;
        /// <summary>
        /// Set by any key other than Enter or Escape, and cleared once the pending text is pushed
        /// or discarded; the timer acts only while it is true.
        /// </summary>
        private bool BindingError;
        /// <summary>
        /// Despite the name this is a deadline, not an elapsed time. A key at time t sets it to t
        /// plus 4 s; another key at t plus 3 s moves it to t plus 7 s, and only then does the timer
        /// commit.
        /// </summary>
        private DateTime TimeSinceBindingError = DateTime.Now;
        /// <summary>
        /// Mirrors the view model property so that the validation rule can see the source value
        /// through the original converter.
        /// </summary>
        private readonly FreezableProxy FreezableProxy = new FreezableProxy();
        public static readonly DependencyProperty SignificantFiguresProperty;
        public static readonly DependencyProperty TextBoxValueProperty;

        public EngineeringTextBox()
        {
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public int SignificantFigures
        {
            get => (int)GetValue(SignificantFiguresProperty);
            set => SetValue(SignificantFiguresProperty, value);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Old subscriptions are dropped only when a new ViewModelBase arrives. If the new
            // context is something else, viewModel becomes null and OnLoaded returns early.
            if (viewModel is not null && e.NewValue as ViewModelBase is not null)
                disposables.Clear();

            viewModel = e.NewValue as ViewModelBase;
            // Rewires at once, so a context set after Loaded still gets the bindings; the null
            // event args are never read.
            OnLoaded(sender, null!);
        }

#pragma warning disable RCS1163 // Unused parameter.
        private void OnLoaded(object sender, RoutedEventArgs e)
#pragma warning restore RCS1163 // Unused parameter.
        {
            // A missing or disposed view model gets no bindings or subscriptions.
            if (viewModel is null || viewModel.IsDisposed)
                return;

            // Only the binding declared on TextBoxValue is used. Without one that resolves to a
            // source, nothing is wired and the existing Text binding stays.
            var bindingExpression = GetBindingExpression(TextBoxValueProperty);
            if (bindingExpression is null || bindingExpression.ResolvedSource is null)
                return;

            var expressionBinding = new Binding
            {
                Source = viewModel,
                Mode = bindingExpression.ParentBinding.Mode,
                Path = new PropertyPath(bindingExpression.ResolvedSourcePropertyName!)
            };

            var customExpressionError = new EngineeringValidationRule();
            var validationSource = new BindableValue();
            customExpressionError.Source = validationSource;
            // The converter reads SignificantFigures through the delegate at each conversion,
            // while ConverterParameter below keeps the value it had when this method ran.
            var engineeringNumberConverterDelegated = new EngineeringNumberToStringWithDigitsConverter(() => SignificantFigures);

            // Old bindings are cleared first, so running OnLoaded again replaces them rather than
            // adding more.
            BindingOperations.ClearBinding(this, TextBox.TextProperty);
            BindingOperations.ClearBinding(validationSource, BindableValue.ValueProperty);
            BindingOperations.ClearBinding(FreezableProxy, FreezableProxy.Data0Property);

            var textBoxBinding = new Binding
            {
                Source = viewModel,
                Converter = engineeringNumberConverterDelegated,
                ConverterParameter = SignificantFigures,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Path = new PropertyPath(bindingExpression.ResolvedSourcePropertyName!),
                Mode = bindingExpression.ParentBinding.Mode
            };

            var proxyBinding = new Binding()
            {
                Source = FreezableProxy,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(FreezableProxy.Data0Property.Name),
                Converter = bindingExpression.ParentBinding.Converter,
                ConverterParameter = bindingExpression.ParentBinding.ConverterParameter
            };

            textBoxBinding.ValidationRules.Add(customExpressionError);
            // Chain: view model property to the proxy's Data0, then through the original converter
            // to validationSource.Value, which the rule reads as its Source. Text binds to the
            // same property separately.
            BindingOperations.SetBinding(validationSource, BindableValue.ValueProperty, proxyBinding);
            BindingOperations.SetBinding(this, TextBox.TextProperty, textBoxBinding);
            BindingOperations.SetBinding(FreezableProxy, FreezableProxy.Data0Property, expressionBinding);

            var textBoxExpressionBinding = GetBindingExpression(TextBox.TextProperty);

            if (textBoxExpressionBinding?.ResolvedSource is null)
                return;

            // Refreshes the displayed text when the bound property is raised or the culture
            // changes. The culture event is mapped to its name only so that both streams share a
            // string type.
            disposables.Add(viewModel.WhenPropertyChanged.Where(propertyName => propertyName.Equals(textBoxExpressionBinding!.ResolvedSourcePropertyName))
                                            .Merge(Localizer.CultureChanged.Select(v => v.Name))
                                            .ObserveOn(Synchronizer.MainScheduler)
                                            .Subscribe(s =>
                                            {
                                                if (textBoxExpressionBinding.Target is not null)
                                                    textBoxExpressionBinding.UpdateTarget();
                                            }));

            // A one-way binding never writes back, so the commit timer and the key handling are
            // skipped.
            if (bindingExpression.ParentBinding.Mode == BindingMode.OneWay)
                return;

            disposables.Add(errorCheckTimer.Subscribe(_ =>
            {
                // Acts only when an edit is pending and its deadline has passed.
                if (BindingError is false || TimeSinceBindingError > DateTime.Now)
                    return;

                BindingError = false;
                // Pushes the typed text to the source. If the rule rejects it, UpdateTarget
                // rewrites Text from the unchanged source value.
                textBoxExpressionBinding!.UpdateSource();
                if (textBoxExpressionBinding.HasValidationError)
                    textBoxExpressionBinding.UpdateTarget();
            }));

            disposables.Add(Observable.FromEventPattern<KeyEventHandler, KeyEventArgs>(handler => handler.Invoke, handler => KeyUp += handler, handler => KeyUp -= handler)
                                    .Subscribe(v =>
                                    {
                                        var key = v.EventArgs.Key;
                                        switch (key)
                                        {
                                            // Enter commits at once and cancels any pending timed
                                            // commit.
                                            case Key enter when key == Key.Enter:
                                                BindingError = false;
                                                textBoxExpressionBinding!.UpdateSource();
                                                if (textBoxExpressionBinding.HasValidationError)
                                                    textBoxExpressionBinding.UpdateTarget();
                                                break;

                                            // Escape discards the edit by reloading the text from
                                            // the source.
                                            case Key escape when key == Key.Escape:
                                                BindingError = false;
                                                textBoxExpressionBinding!.UpdateTarget();
                                                break;

                                            // Every other key release, including arrows and
                                            // modifiers, marks the text as pending and restarts
                                            // the four-second wait.
                                            default:
                                                BindingError = true;
                                                TimeSinceBindingError = DateTime.Now.AddSeconds(4);
                                                break;
                                        }
                                    }));
        }

#pragma warning disable RCS1163 // Unused parameter.
        private void OnUnloaded(object sender, RoutedEventArgs e)
#pragma warning restore RCS1163 // Unused parameter.
        {
            // A later Loaded runs OnLoaded again, so a reloaded control subscribes afresh.
            if (disposables.Count > 0)
                disposables.Clear();
        }

        static EngineeringTextBox()
        {
            // Defaults to 2 significant figures.
            SignificantFiguresProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringTextBox>(textBox => textBox.SignificantFigures),
                typeof(int),
                typeof(EngineeringTextBox),
                new PropertyMetadata(2));

            // The value of this property is never read here; only the binding set on it matters.
            TextBoxValueProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringTextBox>(textBox => textBox.TextBoxValue),
                typeof(EngineeringNumber),
                typeof(EngineeringTextBox));
        }

        public EngineeringNumber TextBoxValue
        {
            get => (EngineeringNumber)GetValue(TextBoxValueProperty);
            set => SetValue(TextBoxValueProperty, value);
        }
    }
}
