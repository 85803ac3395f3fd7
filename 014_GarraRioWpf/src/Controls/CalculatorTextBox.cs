/*
 * Shows an engineering value bound from a view model and, on mouse down, opens a calculator popup
 * that edits that same view-model property. Once a non-disposed view model is the data context and
 * both the ValueSource and RangeSource bindings have resolved, SetBindings records the two source
 * property names. It then builds a generic input reactor for the view model's type, rebinds the
 * slider and display text directly to the view model, and subscribes to property, culture and
 * error changes. Keys and buttons in the popup become strings pushed into the reactor's Input.
 * When the popup deactivates, the bound value is read back by reflection, optionally rounded, and
 * written again. Shared state is _isBound, _popup and the _subscriptions bag, which a new data
 * context or disposal of the view model clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ConverterSupport;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Services.PopupService;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Localizer = Velbebex.MVVM.Resources.Localizer;
using Disposable = System.Reactive.Disposables.Disposable;

namespace GarraRio.Wpf.Controls
{
    /// <inheritdoc cref="Grid" />
    internal sealed partial class CalculatorTextBox
    {
        #region Fields

        /// <summary>
        /// Passed to the localizer to get the text handed to both number formatters as they are
        /// created.
        /// </summary>
        private const string NumberFormatResourceKey = "NumberFormatResourceKey";

        /// <summary>
        /// Compared as a literal prefix of the reactor's current value when the plus key is
        /// pressed.
        /// </summary>
        private const string NegativeValuePrefix = "NegativeValuePrefix";

        /// <summary>
        /// Resolved once in the static constructor. Gives the main-thread scheduler and invoker
        /// that all UI updates from subscriptions and delayed button resets go through.
        /// </summary>
        private static readonly ISynchronizer Synchronizer;

        private static readonly Localizer Localizer;

        /// <summary>
        /// Opens and closes the calculator popup window. OpenPopup shows it and OnPopupClosed pops
        /// it down.
        /// </summary>
        private static readonly IPopupService PopupService;

        public static readonly DependencyProperty ValueSourceProperty;

        public static readonly DependencyProperty HasChoicesProperty;

        public static readonly DependencyProperty ChoicesProperty;

        public static readonly DependencyProperty RangeSourceProperty;

        public static readonly DependencyProperty HasSliderProperty;

        public static readonly DependencyProperty ForcePosNegProperty;

        public static readonly DependencyProperty SignificantFiguresSliderProperty;

        public static readonly DependencyProperty DecimalPlacesCalculatorProperty;

        public static readonly DependencyProperty SignificantFiguresTextBoxProperty;

        public static readonly DependencyProperty RoundOnCloseProperty;

        public static readonly DependencyProperty UseThousandSeparatorProperty;

        public static readonly DependencyProperty TextPaddingProperty;

        /// <summary>
        /// Holds the reactor and every view-model subscription for the current binding. Clearing it
        /// disposes them all, which is how rebinding and view-model disposal release them.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        /// <summary>
        /// Decimal separator of the current culture when the control is created, shown on the dot
        /// button.
        /// </summary>
        private readonly string _decimalSign = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        private readonly INumberFormatSignificantFigures _calculatorNumberFormatSignificantFigures;

        private readonly INumberFormatSiDecimalPlaces _calculatorNumberFormatSiDecimalPlaces;

        /// <summary>
        /// Backing value for the SI decimal-places formatter's precision callback. It starts at 3
        /// because the DependencyProperty default of 3 never raises the changed callback.
        /// </summary>
        private int _calculatorNumberFormatSiDecimalPlacesSelectedPrecision = 3;

        /// <summary>
        /// Backing value for the significant-figures formatter's precision callback. It starts at 4
        /// to match the SignificantFiguresTextBox default, which never raises the changed callback.
        /// </summary>
        private int _calculatorNumberFormatSignificantFiguresSelectedPrecision = 4;

        /// <summary>
        /// The view model bound now, or null when the data context is not a ViewModelBase.
        /// </summary>
        private ViewModelBase _dataContext;

        /// <summary>
        /// Set once SetBindings has fully wired a view model. Any further SetBindings call then
        /// returns at once, until OnDataContextChanged clears it.
        /// </summary>
        private bool _isBound;

        /// <summary>
        /// Source property name resolved from the ValueSource binding. It is the property the
        /// reactor edits and OnPopupClosed writes back to.
        /// </summary>
        private string _bindingProperty;

        private string _rangeBindingProperty;

        /// <summary>
        /// Non-null exactly while a popup opened by OpenPopup has not yet been handled by
        /// OnPopupClosed. It blocks opening a second popup.
        /// </summary>
        private PopupWindow _popup;

        private IReactor _reactor;

        /// <summary>
        /// Shift state is tracked from the popup's KeyDown and KeyUp events so that letter keys can
        /// be sent in upper or lower case.
        /// </summary>
        private bool _isLeftShiftDown;

        private bool _isRightShiftDown;

        private PropertyInfo _propertyInfo;

        /// <summary>
        /// True only after ConfigReactor got an IReactor. The minus and plus keys check it before
        /// clicking the negate button.
        /// </summary>
        private bool _hasReactor;

        /// <summary>
        /// Disposing this detaches the ValueChanged and UnitChanged handlers from the reactor.
        /// </summary>
        private IDisposable _reactorSubscriptions;

        /// <summary>
        /// Chooses the SI decimal-places formatter over the significant-figures one when rounding
        /// on close. While true, the decimal key is ignored.
        /// </summary>
        private bool _roundToDecimalPlaces;

        /// <inheritdoc />
        public CalculatorTextBox()
        {
            // Must run first, because the lines below use named elements from the markup such as
            // RangeSlider and ButtonDot.
            InitializeComponent();
            // Both formatters get callbacks instead of numbers. They return the selected-precision
            // fields, which the DecimalPlacesCalculator and SignificantFiguresTextBox change
            // handlers update later.
            _calculatorNumberFormatSignificantFigures = NumberFormatSignificantFigures.CreateSignificantFigures(
                GetDecimalCalculatorSignificantFigures, Localizer.GetString(NumberFormatResourceKey));
            _calculatorNumberFormatSiDecimalPlaces = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(
                GetDecimalSiDecimalPlaces, Localizer.GetString(NumberFormatResourceKey));
            DataContextChanged += OnDataContextChanged;
            // Dragging the slider resets the reactor without the flag OpenPopup passes.
            RangeSlider.NumberChanged += OnSlider;
            ButtonDot.Content = _decimalSign;
        }

        static CalculatorTextBox()
        {
            // Services come from the IoC container before any property is registered, so every
            // instance shares these three.
            Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            Localizer = VelbebexIoC.Default.Resolve<Localizer>();
            PopupService = VelbebexIoC.Default.Resolve<IPopupService>();

            // Each property name is taken from a lambda over the CLR wrapper, so the registered
            // name follows the property name.
            ValueSourceProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.ValueSource), 
                typeof(EngineeringNumber), typeof(CalculatorTextBox), new PropertyMetadata(OnValueSourceChanged));
            HasSliderProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.HasSlider), 
                typeof(bool), typeof(CalculatorTextBox), new PropertyMetadata(true));
            HasChoicesProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.HasChoices), 
                typeof(bool), typeof(CalculatorTextBox), new PropertyMetadata(false));
            // Uses the same callback as ValueSource. Whichever binding resolves last triggers the
            // SetBindings attempt that finally succeeds.
            RangeSourceProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.RangeSource), 
                typeof(IRange<EngineeringNumber>), typeof(CalculatorTextBox), new PropertyMetadata(OnValueSourceChanged));
            // Registered without a change callback, so changing it has no effect in this class.
            SignificantFiguresSliderProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.SignificantFiguresSlider), 
                typeof(int), typeof(CalculatorTextBox), new PropertyMetadata(4));
            SignificantFiguresTextBoxProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.SignificantFiguresTextBox), 
                typeof(int), typeof(CalculatorTextBox), new PropertyMetadata(4, OnSignificantFiguresTextBoxChanged));
            DecimalPlacesCalculatorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.DecimalPlacesCalculator),
                typeof(int), typeof(CalculatorTextBox), new PropertyMetadata(3, OnDecimalPlacesCalculatorChanged));
            // Registered with no metadata, so its default is null.
            ChoicesProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.Choices),
                typeof(ISynchronizedCollection<ViewModelBase>), typeof(CalculatorTextBox), null);
            RoundOnCloseProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.RoundOnClose),
                typeof(bool), typeof(CalculatorTextBox), new PropertyMetadata(true));
            ForcePosNegProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.ForcePosNeg), 
                typeof(bool), typeof(CalculatorTextBox), new PropertyMetadata(false));
            UseThousandSeparatorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.UseThousandSeparator), 
                typeof(bool), typeof(CalculatorTextBox), new PropertyMetadata(false));
            TextPaddingProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(_ => _.TextPadding), 
                typeof(Thickness), typeof(CalculatorTextBox), new PropertyMetadata(new Thickness(1, 1, 1, 1)));
        }
        #endregion

        #region Properties

        /// <summary>
        ///     ValueSource StyledDependencyProperty.
        /// </summary>
        public EngineeringNumber ValueSource
        {
            get => (EngineeringNumber)GetValue(ValueSourceProperty);
            set => SetValue(ValueSourceProperty, value);
        }

        /// <summary>
        ///     HasChoices StyledDependencyProperty.
        /// </summary>
        public bool HasChoices
        {
            get => (bool)GetValue(HasChoicesProperty);
            set => SetValue(HasChoicesProperty, value);
        }

        /// <summary>
        ///     Choices StyledDependencyProperty.
        /// </summary>
        public ISynchronizedCollection<ViewModelBase> Choices
        {
            get => (ISynchronizedCollection<ViewModelBase>)GetValue(ChoicesProperty);
            set => SetValue(ChoicesProperty, value);
        }


        /// <summary>
        ///     Range StyledDependencyProperty.
        /// </summary>
        public IRange<EngineeringNumber> RangeSource
        {
            get => (IRange<EngineeringNumber>)GetValue(RangeSourceProperty);
            set => SetValue(RangeSourceProperty, value);
        }

        /// <summary>
        ///     HasSlider StyledDependencyProperty.
        /// </summary>
        public bool HasSlider
        {
            get => (bool)GetValue(HasSliderProperty);
            set => SetValue(HasSliderProperty, value);
        }

        /// <summary>
        ///     ForcePosNeg StyledDependencyProperty.
        /// </summary>
        public bool ForcePosNeg
        {
            get => (bool)GetValue(ForcePosNegProperty);
            set => SetValue(ForcePosNegProperty, value);
        }

        /// <summary>
        ///     SignificantFiguresSlider StyledDependencyProperty.
        /// </summary>
        public int SignificantFiguresSlider
        {
            get => (int)GetValue(SignificantFiguresSliderProperty);
            set => SetValue(SignificantFiguresSliderProperty, value);
        }

        /// <summary>
        ///     DecimalPlacesCalculator StyledDependencyProperty.
        /// </summary>
        public int DecimalPlacesCalculator
        {
            get => (int)GetValue(DecimalPlacesCalculatorProperty);
            set => SetValue(DecimalPlacesCalculatorProperty, value);
        }

        /// <summary>
        /// Forwards a new DecimalPlacesCalculator value to the field read by the SI decimal-places
        /// formatter's callback.
        /// </summary>
        private static void OnDecimalPlacesCalculatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox ctl)
            {
                return;
            }

            ctl.OnDecimalPlacesCalculatorChanged((int)e.NewValue);
        }

        private void OnDecimalPlacesCalculatorChanged(int value)
        {
            _calculatorNumberFormatSiDecimalPlacesSelectedPrecision = value;
        }

        /// <summary>
        ///     SignificantFiguresTextBox StyledDependencyProperty.
        /// </summary>
        public int SignificantFiguresTextBox
        {
            get => (int)GetValue(SignificantFiguresTextBoxProperty);
            set => SetValue(SignificantFiguresTextBoxProperty, value);
        }

        /// <summary>
        /// Forwards a new SignificantFiguresTextBox value to the field read by the
        /// significant-figures formatter's callback.
        /// </summary>
        private static void OnSignificantFiguresTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox ctl)
            {
                return;
            }

            ctl.OnSignificantFiguresTextBoxChanged((int)e.NewValue);
        }

        private void OnSignificantFiguresTextBoxChanged(int value)
        {
            _calculatorNumberFormatSignificantFiguresSelectedPrecision = value;
        }

        /// <summary>
        ///     RoundOnClose StyledDependencyProperty.
        /// </summary>
        public bool RoundOnClose
        {
            get => (bool)GetValue(RoundOnCloseProperty);
            set => SetValue(RoundOnCloseProperty, value);
        }

        /// <summary>
        ///     UseThousandSeparator StyledDependencyProperty.
        /// </summary>
        public bool UseThousandSeparator
        {
            get => (bool)GetValue(UseThousandSeparatorProperty);
            set => SetValue(UseThousandSeparatorProperty, value);
        }

        /// <summary>
        ///     TextPadding StyledDependencyProperty.
        /// </summary>
        public Thickness TextPadding
        {
            get => (Thickness)GetValue(TextPaddingProperty);
            set => SetValue(TextPaddingProperty, value);
        }

        /// <summary>
        /// Plain field, not a DependencyProperty. SetBindings reads it once as the display
        /// converter's parameter, so a later change only shows after the next rebind.
        /// </summary>
        private string _prefix;

        /// <summary>
        ///     Gets or sets the Prefix value.
        /// </summary>
        public string Prefix
        {
            get => _prefix;
            set => _prefix = value;
        }
        #endregion

        #region Public methods

        /// <summary>Shows the calculator popup.</summary>
        public bool ShowPopup()
        {
            return OpenPopup();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns true only when a new popup was opened. OnMouseDown uses the result to mark the
        /// mouse event handled.
        /// </summary>
        private bool OpenPopup()
        {
            if (_popup != null)
            {
                return false;
            }

            // The calculator grid is hosted in the popup, with the popup's top-left corner
            // anchored to this control's bottom-left corner and no title bar.
            _popup = PopupService.ShowPopupWindow(CalculatorGrid, new DependencyPropertyPopupSettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(this), 0)
                    {
                        ParentRelation = PopupRelation.BottomLeft,
                        ChildRelation = PopupRelation.TopLeft
                    }
                }
            }) as PopupWindow;
            // A window that is not a PopupWindow is treated as failure, leaving _popup null so a
            // later click can try again.
            if (_popup == null)
            {
                return false;
            }

            // The popup shares the control's data context so bindings inside the calculator grid
            // resolve against the same view model.
            _popup.DataContext = DataContext;
            _popup.KeyDown += OnPopupKeyDown;
            // Deactivation, for example a click outside the popup, is what ends editing and
            // triggers write-back.
            _popup.Deactivated += OnPopupClosed;
            _popup.KeyUp += OnPopupKeyUp;
            // Resets the reactor with true at each opening. It is skipped when no reactor was
            // built.
            _reactor?.Reset(true);
            // Refreshes the error border at once, instead of waiting for the next error
            // notification.
            InvalidateValues();
            return true;
        }

        /// <summary>
        /// Runs for both ValueSource and RangeSource changes and only retries the binding. It does
        /// not push the new value anywhere itself.
        /// </summary>
        private static void OnValueSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox ctl)
            {
                return;
            }

            ctl.SetBindings();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModelBase viewModelBase = e.NewValue as ViewModelBase;
            // Old subscriptions are torn down when a view model arrives while an earlier one is still
            // bound, also after a null context in between. Clearing _isBound lets SetBindings rebind
            // to the new context.
            if (_isBound)
            {
                if (viewModelBase != null)
                {
                    // Dispose the _reactor if it previously was set
                    _subscriptions.Clear();
                    _reactorSubscriptions?.Dispose();
                    _isBound = false;
                }
            }

            // A non-view-model context leaves this null, so SetBindings returns without doing
            // anything.
            _dataContext = viewModelBase;
            SetBindings();
        }

        /// <summary>
        /// Returns early, with nothing changed, until all preconditions hold. Callers may invoke it
        /// repeatedly, and the first call that finds a live view model and two resolved bindings
        /// wires everything once.
        /// </summary>
        private void SetBindings()
        {
            if (_dataContext is not { IsDisposed: false } || _isBound)
            {
                return;
            }

            BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, ValueSourceProperty);
            BindingExpression rangeBinding = BindingOperations.GetBindingExpression(this, RangeSourceProperty);
            // ResolvedSource stays null until WPF has attached the binding to its source. Without
            // both source property names neither the reactor nor the rebinding below can be built.
            if (valueBinding == null || valueBinding.ResolvedSource == null || rangeBinding == null || rangeBinding.ResolvedSource == null)
            {
                return;
            }

            _bindingProperty = valueBinding.ResolvedSourcePropertyName;
            _rangeBindingProperty = rangeBinding.ResolvedSourcePropertyName;
            // Builds the reactor before the slider binding so that reactor resets from slider
            // changes have a target.
            ConfigReactor();
            if (HasSlider)
            {
                RangeSlider.DataContext = _dataContext;
                // Existing slider bindings are removed first, since this method runs again for
                // each new view model.
                BindingOperations.ClearBinding(RangeSlider, EngineeringSlider.NumberProperty);
                BindingOperations.ClearBinding(RangeSlider, EngineeringSlider.RangeProperty);
                // The slider's range reads the range property one way. It reuses the original
                // RangeSource binding's converter and parameter so values keep the same
                // conversion.
                Binding binding = new Binding
                {
                    Source = _dataContext,
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(_rangeBindingProperty),
                    Converter = rangeBinding.ParentBinding.Converter,
                    ConverterParameter = rangeBinding.ParentBinding.ConverterParameter,
                    ValidatesOnDataErrors = false,
                    ValidatesOnNotifyDataErrors = false
                };
                // Two-way so that moving the slider writes straight to the view model's value
                // property, with the same converter as the original ValueSource binding.
                Binding sliderBinding = new Binding
                {
                    Source = _dataContext,
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath(_bindingProperty),
                    Converter = valueBinding.ParentBinding.Converter,
                    ConverterParameter = valueBinding.ParentBinding.ConverterParameter,
                    ValidatesOnDataErrors = false,
                    ValidatesOnNotifyDataErrors = false
                };
                RangeSlider.SetBinding(EngineeringSlider.NumberProperty, sliderBinding);
                RangeSlider.SetBinding(EngineeringSlider.RangeProperty, binding);
            }
            else
            {
                RangeSlider.Visibility = Visibility.Hidden;
            }

            // The display text is bound to the source property itself rather than to ValueSource,
            // with validation turned off because errors are shown through DisplayBorder instead.
            Binding expressionBinding = new Binding
            {
                Source = _dataContext,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(_bindingProperty),
                Converter = valueBinding.ParentBinding.Converter,
                ConverterParameter = valueBinding.ParentBinding.ConverterParameter,
                ValidatesOnDataErrors = false,
                ValidatesOnNotifyDataErrors = false
            };
            BindingOperations.ClearBinding(DisplayBox, TextBlock.TextProperty);
            // A multi-binding with one child lets NumberFormatConverter take the two formatters
            // and the popup-open check in its constructor. Prefix is passed as the parameter.
            MultiBinding multiBinding = new MultiBinding
            {
                Bindings = { expressionBinding },
                Mode = BindingMode.OneWay,
                Converter = new NumberFormatConverter(_calculatorNumberFormatSignificantFigures, _calculatorNumberFormatSiDecimalPlaces, IsDisplayBoxNotActive),
                ConverterParameter = Prefix
            };
            BindingOperations.SetBinding(DisplayBox, TextBlock.TextProperty, multiBinding);
            // Property changes filtered to the bound property name are merged with culture changes
            // mapped to the culture name. The result reaches OnExpressionBindingTargetUpdated on
            // the main scheduler, so the display is refreshed in both cases.
            _subscriptions.Add(_dataContext.WhenPropertyChanged
                .Where(IsExpressionBinding)
                .Merge(
                    Localizer.CultureChanged
                        .Select(a => a.Name))
                .ObserveOn(Synchronizer.MainScheduler)
                .Subscribe(OnExpressionBindingTargetUpdated));
            // Hands the view model a disposable that clears this control's subscriptions and
            // reactor handlers when it runs.
            _dataContext.ShouldDispose(Disposable.Create(Subscriptions_Clear));

            // Set before the error subscription. Any later call exits at the guard until a new
            // view model arrives.
            _isBound = true;

            // Reflection handle to the range property on the view model's runtime type. It is null
            // when no public property of that name exists.
            _propertyInfo = _dataContext.GetType().GetProperty(_rangeBindingProperty);
            _subscriptions.Add(_dataContext.WhenErrorsChanged
                .Subscribe(OnPropertyErrorsChanged));
        }

        /// <summary>
        /// Runs when the slider raises NumberChanged. Without a reactor there is nothing to reset.
        /// </summary>
        private void OnSlider()
        {
            if (_reactor == null)
            {
                return;
            }

            _reactor.Reset(false);
        }

        /// <summary>
        /// CalculatorInputReactor&lt;T&gt; is closed over the view model's runtime type. For a view
        /// model of type FooViewModel it creates
        /// CalculatorInputReactor&lt;FooViewModel&gt;(viewModel, valueName, rangeName,
        /// precisionFunc) through reflection.
        /// </summary>
        private void ConfigReactor()
        {
            Type[] types;
            Type genericType;
            Type baseType = typeof(CalculatorInputReactor<>);
            types = new Type[] { _dataContext.GetType() };
            genericType = baseType.MakeGenericType(types);
            _reactor = Activator.CreateInstance(genericType, new object[]
            {
                _dataContext,
                _bindingProperty,
                _rangeBindingProperty,
                _calculatorNumberFormatSiDecimalPlaces.PrecisionDefinitionFunc
            }) as IReactor;

            // If the created object is not an IReactor, nothing is subscribed and _hasReactor
            // stays false.
            if (_reactor == null)
            {
                return;
            }

            _hasReactor = true;
            _reactor.ValueChanged += OnExpressionValueChanged;
            // Putting the reactor in _subscriptions means clearing that bag also disposes the
            // reactor.
            _subscriptions.Add((IDisposable)_reactor);
            _reactorSubscriptions = Disposable.Create(UnsubscribeFromEvents);
            _reactor.UnitChanged += OnUnitValueChanged;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = OpenPopup();
        }

        /// <summary>
        /// Handles Deactivated and also runs as a no-op when no popup is tracked, so repeated
        /// deactivation does nothing.
        /// </summary>
        private void OnPopupClosed(object sender, EventArgs e)
        {
            if (_popup == null)
            {
                return;
            }

            // Handlers are removed before PopDown, so closing cannot re-enter this method through
            // a further deactivation.
            _popup.Deactivated -= OnPopupClosed;
            _popup.KeyDown -= OnPopupKeyDown;
            _popup.KeyUp -= OnPopupKeyUp;

            // Make sure popup is closed
            if (!_popup.IsClosed)
            {
                PopupService.PopDown(_popup);
            }

            // Reads the current value from the view model by reflection, because the reactor edits
            // the property directly. A missing property or a value that is not an
            // EngineeringNumber skips the write-back.
            PropertyInfo propertyInfo = _dataContext.GetType().GetProperty(_bindingProperty);
            EngineeringNumber value = propertyInfo?.GetValue(_dataContext) as EngineeringNumber;
            if (value != null)
            {
                // With RoundOnClose the value is passed through the chosen formatter, cast to
                // float and rebuilt with the same unit. Without it the same instance is written
                // back unchanged.
                EngineeringNumber roundedValue = RoundOnClose
                    ? new EngineeringNumber((float)(_roundToDecimalPlaces
                        ? _calculatorNumberFormatSiDecimalPlaces.GetFormattedValue(value)
                        : _calculatorNumberFormatSignificantFigures.GetFormattedValue(value)), value.Unit)
                    : value;
                propertyInfo?.SetValue(_dataContext, roundedValue);
            }

            // Cleared last, so OpenPopup can open a fresh popup afterwards.
            _popup = null;
        }

        /// <summary>
        /// Called by the reactor with its current value text, which goes straight into the popup
        /// display.
        /// </summary>
        private void OnExpressionValueChanged(string value)
        {
            DisplayValue.Text = value;
        }

        private void OnUnitValueChanged(string unit)
        {
            DisplayUnit.Text = unit;
        }

        /// <summary>
        /// Maps the keyboard in the popup to calculator buttons, so typed and clicked input follow
        /// the same OnButtonClick path. Keys not listed are ignored.
        /// </summary>
        private void OnPopupKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                    PerformClick(ButtonBackspace);
                    break;
                case Key.Enter:
                case Key.Escape:
                    // Only closes the window. The rounding and write-back follow when
                    // OnPopupClosed runs on the resulting deactivation.
                    _popup.Close();
                    break;
                case Key.D0:
                case Key.NumPad0:
                    PerformClick(Button0);
                    break;
                case Key.D1:
                case Key.NumPad1:
                    PerformClick(Button1);
                    break;
                case Key.D2:
                case Key.NumPad2:
                    PerformClick(Button2);
                    break;
                case Key.D3:
                case Key.NumPad3:
                    PerformClick(Button3);
                    break;
                case Key.D4:
                case Key.NumPad4:
                    PerformClick(Button4);
                    break;
                case Key.D5:
                case Key.NumPad5:
                    PerformClick(Button5);
                    break;
                case Key.D6:
                case Key.NumPad6:
                    PerformClick(Button6);
                    break;
                case Key.D7:
                case Key.NumPad7:
                    PerformClick(Button7);
                    break;
                case Key.D8:
                case Key.NumPad8:
                    PerformClick(Button8);
                    break;
                case Key.D9:
                case Key.NumPad9:
                    PerformClick(Button9);
                    break;
                case Key.A:
                case Key.B:
                case Key.C:
                case Key.D:
                case Key.E:
                case Key.F:
                case Key.G:
                case Key.H:
                case Key.I:
                case Key.J:
                case Key.K:
                case Key.L:
                case Key.M:
                case Key.N:
                case Key.O:
                case Key.P:
                case Key.Q:
                case Key.R:
                case Key.S:
                case Key.T:
                case Key.U:
                case Key.V:
                case Key.W:
                case Key.X:
                case Key.Y:
                case Key.Z:
                    // Relies on Key.A through Key.Z being consecutive. Key.C is two past Key.A,
                    // giving 'C' with either Shift held and 'c' otherwise.
                    char c = (char)((_isLeftShiftDown || _isRightShiftDown ? 'A' : 'a') + (e.Key - Key.A));
                    string value = c.ToString();
                    // Letters skip the buttons and are sent to the reactor's input directly.
                    _reactor?.Input.OnNext(value);
                    break;
                case Key.Add:
                case Key.OemPlus:
                    // Plus clicks negate only when the reactor's value text starts with
                    // NegativeValuePrefix. Minus clicks it whenever a reactor was built.
                    if (_reactor != null && _reactor.Value.StartsWith(NegativeValuePrefix) && _hasReactor)
                    {
                        PerformClick(ButtonNeg);
                    }
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    if (_hasReactor)
                    {
                        PerformClick(ButtonNeg);
                    }
                    break;
                case Key.Decimal:
                case Key.OemComma:
                case Key.OemPeriod:
                    // While rounding to SI decimal places, decimal and separator keys are ignored.
                    if (!_roundToDecimalPlaces)
                    {
                        PerformClick(ButtonDot);
                    }
                    break;
                // The shift flags cover only Shift pressed while the popup has focus. A Shift held
                // before opening is not seen.
                case Key.LeftShift:
                    _isLeftShiftDown = true;
                    break;
                case Key.RightShift:
                    _isRightShiftDown = true;
                    break;
            }
        }

        private void OnPopupKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.LeftShift:
                    _isLeftShiftDown = false;
                    break;
                case Key.RightShift:
                    _isRightShiftDown = false;
                    break;
            }
        }

        /// <summary>
        /// Handles clicks from the calculator buttons and from PerformClick. Input is derived from
        /// the button's Name, so a button only works if its name starts with "Button".
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is not Button b || !b.Name.StartsWith("Button"))
            {
                return;
            }

            // Everything after "Button" is sent as input, the key the reactor reads. For example,
            // "Button7" sends "7", "ButtonDot" "Dot", "ButtonBackspace" "Backspace", "ButtonM2" "M2".
            Regex r = new Regex(@"Button(.*)$");
            MatchCollection mc = r.Matches(b.Name);
            if (mc.Count > 0)
            {
                foreach (Match m in mc)
                {
                    _reactor?.Input.OnNext(m.ToString().Replace(@"Button", ""));
                    return;
                }
            }
            else if (b.Name == "ButtonDot")
            {
                _reactor?.Input.OnNext(_decimalSign);
                return;
            }
            else if (b.Name == "ButtonClear")
            {
                _reactor?.Input.OnNext("CLR");
                return;
            }
            else if (b.Name == "ButtonNeg")
            {
                _reactor?.Input.OnNext("NEG");
                return;
            }
            else if (b.Name.StartsWith("ButtonM"))
            {
                // The magnitude index comes from the name, so "ButtonM2" gives 2. With fewer
                // than three magnitudes it becomes 1 and sends "MAG-1". With no reactor the
                // comparison is false and nothing is sent.
                int v = int.Parse(b.Name.Replace(@"ButtonM", ""));
                if (_reactor?.Magnitudes.Count < 3)
                {
                    v -= 1;
                }

                _reactor?.Input.OnNext($"MAG-{v}");
            }
        }

        /// <summary>
        /// Simulates a real press. It shows the pressed visual when the reflected method exists,
        /// raises Click on the button, and resets the pressed state about 10 ms later on the main
        /// scheduler.
        /// </summary>
        private void PerformClick(Button button)
        {
            MethodInfo isPressedMethodInfo = typeof(Button).GetMethod("_isPressed", BindingFlags.NonPublic | BindingFlags.Instance);
            if (isPressedMethodInfo != null)
            {
                // set it to true to force visual animation
                isPressedMethodInfo.Invoke(button, new object[] { true });
            }

            // Raising ButtonBase.ClickEvent makes the routed click handlers run exactly as for a
            // mouse click.
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

            // reset last clicked button
            Synchronizer.MainScheduler.Schedule(true, TimeSpan.FromMilliseconds(10), (_, __) =>
            {
                if (isPressedMethodInfo != null)
                {
                    isPressedMethodInfo.Invoke(button, new object[] { false });
                }

                return null;
            });
        }

        /// <summary>
        /// Supplied to the SI decimal-places formatter and, through PrecisionDefinitionFunc, to the
        /// reactor. It returns the value last set through DecimalPlacesCalculator.
        /// </summary>
        private int GetDecimalSiDecimalPlaces() => _calculatorNumberFormatSiDecimalPlacesSelectedPrecision;

        private int GetDecimalCalculatorSignificantFigures() => _calculatorNumberFormatSignificantFiguresSelectedPrecision;

        /// <summary>
        /// Passed to the display converter. It is true only while a popup is tracked and that popup
        /// reports it is not closed.
        /// </summary>
        private bool IsDisplayBoxNotActive() => _popup != null && _popup.IsClosed == false;

        /// <summary>
        /// Filters the view model's property-change stream to the value property resolved in
        /// SetBindings.
        /// </summary>
        private bool IsExpressionBinding(string propertyName) => propertyName.Equals(_bindingProperty);

        /// <summary>
        /// The argument may be the property name or a culture name and is not used. Either way the
        /// display text is re-read from the source and the error state refreshed.
        /// </summary>
        private void OnExpressionBindingTargetUpdated(string propertyName)
        {
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(DisplayBox, TextBlock.TextProperty);
            // A detached expression has lost its source, so updating it would do nothing.
            if (bindingExpression != null && bindingExpression.Status != BindingStatus.Detached)
            {
                bindingExpression.UpdateTarget();
            }

            InvalidateValues();
        }

        /// <summary>
        /// Error changes on other properties of the view model are ignored.
        /// </summary>
        private void OnPropertyErrorsChanged(string propertyName)
        {
            if (_bindingProperty.Equals(propertyName))
            {
                InvalidateValues();
            }
        }

        /// <summary>
        /// Runs when the view model disposes the callback. It empties the subscription bag, which
        /// also disposes the reactor, and removes the reactor's event handlers. _isBound stays as
        /// it is.
        /// </summary>
        private void Subscriptions_Clear()
        {
            _subscriptions?.Clear();
            _reactorSubscriptions?.Dispose();
        }

        /// <summary>
        /// Counterpart of the subscriptions made in ConfigReactor, run through
        /// _reactorSubscriptions.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            _reactor.ValueChanged -= OnExpressionValueChanged;
            _reactor.UnitChanged -= OnUnitValueChanged;
        }

        /// <summary>
        /// Nothing happens before SetBindings has resolved the property, or while no view model is
        /// set.
        /// </summary>
        private void InvalidateValues()
        {
            if (_bindingProperty == null || _dataContext == null)
            {
                return;
            }

            // Errors are fetched on the calling thread. Only the border update is marshalled to
            // the main thread, where HasError becomes true whenever GetErrors returned a non-null
            // result.
            IEnumerable errors = _dataContext.GetErrors(_bindingProperty);
            Synchronizer.InvokeOnMainThread(() => DisplayBorder.HasError = !Equals(errors, null));
        }
        #endregion
    }
}
