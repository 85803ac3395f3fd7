using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace GarraRio.Wpf.Controls
{
  /// <summary>
  /// A slider with engineering rounding.
  /// </summary>
  internal sealed class EngineeringSlider : Slider
  {
    /// <summary>
    /// Occurs after the slider has set a new number.
    /// </summary>
    public event Action NumberChanged;

    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private ViewModelBase viewModelBase;
    /// <summary>
    /// Resolved once for the type and shared by all instances.
    /// </summary>
    private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    private bool isLoaded;
    private bool isVisibleProperty;

    /// <summary>
    /// Occurs when the visibility of the Slider has changed to visible or not visible.
    /// Ignores number changes while hidden and applies the current number to the slider.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">visibility changed event args</param>
    private void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // A null or non-bool new value leaves isHidden null, and GetValueOrDefault then treats it as
      // visible.
      bool? isVisible = e.NewValue as bool?;
      bool? isHidden = isVisible != null ? isVisible.Value == false : (bool?)null;
      // isSynchronizing belongs to this slider, so this setting applies only to this one.
      isSynchronizing = isHidden.GetValueOrDefault();

      var number = GetValue(NumberProperty) as EngineeringNumber;
      // The thumb is moved to the current number so that a slider becoming visible again shows it.
      // NaN and infinity are skipped because Slider.Value cannot hold them.
      if (number != null && !float.IsNaN(number.Value) && !float.IsInfinity(number.Value))
      {
        Value = number.Value;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EngineeringSlider"/> class.
    /// </summary>
    public EngineeringSlider()
    {
      this.DataContextChanged += OnDataContextChanged;
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
      IsVisibleChanged += VisibilityChanged;
    }

    /// <summary>
    /// Gets or sets the number of significant figures displayed in the text boxes
    /// </summary>
    public int SignificantFigures
    {
      get { return (int)GetValue(SignificantFiguresProperty); }
      set { SetValue(SignificantFiguresProperty, value); }
    }

    /// <summary>
    /// The significant figures property
    /// </summary>
    public static readonly DependencyProperty SignificantFiguresProperty =
      DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.SignificantFigures), typeof(int), typeof(EngineeringSlider), new PropertyMetadata(3));

    /// <summary>
    /// Gets or sets a value indicating whether to use the thousand separator.
    /// </summary>
    public bool UseThousandSeparator
    {
      get { return (bool)GetValue(UseThousandSeparatorProperty); }
      set { SetValue(UseThousandSeparatorProperty, value); }
    }

    /// <summary>
    /// Identifies the <see cref="UseThousandSeparator"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty UseThousandSeparatorProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(c => c.UseThousandSeparator),
      typeof(bool),
      typeof(EngineeringSlider),
      new PropertyMetadata(false));

    /// <summary>
    /// Synchronization backing field.
    /// </summary>
    private bool isSynchronizing = true;

    /// <summary>
    /// Occurs when binding value to slider.
    /// </summary>
    /// <param name="d">Dependency object.</param>
    /// <param name="e">Dependency property changed eventArgs.</param>
    private static void OnNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // While synchronizing, changes to Number from the binding do not move the thumb.
      if (d is EngineeringSlider synchronizingSlider && synchronizingSlider.isSynchronizing)
      {
        return;
      }

      var slider = d as EngineeringSlider;
      // A null, NaN or infinite number leaves the thumb where it is.
      if (slider == null || !(e.NewValue is EngineeringNumber number) || float.IsNaN(number.Value) || float.IsInfinity(number.Value))
      {
        return;
      }

      slider.Value = number.Value;
    }

    /// <summary>
    /// Gets or sets the number property.
    /// </summary>
    public EngineeringNumber Number
    {
      get { return (EngineeringNumber)GetValue(NumberProperty); }
      set { SetValue(NumberProperty, value); }
    }

    /// <summary>
    /// The number property.
    /// </summary>
    public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.Number),
      typeof(EngineeringNumber),
      typeof(EngineeringSlider),
      new PropertyMetadata(OnNumberPropertyChanged));

    /// <summary>
    /// Defines the PropertyChanged event handler.
    /// </summary>
    /// <param name="d">The dependency object.</param>
    /// <param name="e">The PropertyChanged event arguments.</param>
    private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var slider = d as EngineeringSlider;
      if (slider == null || !(e.NewValue is IRange<EngineeringNumber> range))
      {
        return;
      }

      // Bounds, step sizes and end texts are recomputed whenever a new range is bound.
      UpdateRanges(slider, range);
    }

    public IRange<EngineeringNumber> Range
    {
      get { return (IRange<EngineeringNumber>)GetValue(RangeProperty); }
      set { SetValue(RangeProperty, value); }
    }

    /// <summary>
    /// The range property
    /// </summary>
    public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.Range),
      typeof(IRange<EngineeringNumber>),
      typeof(EngineeringSlider),
      new PropertyMetadata(OnRangePropertyChanged));

    /// <summary>
    /// Gets or sets the string used to display the maximum value of the slider.
    /// </summary>
    public string MaxText
    {
      get { return (string)GetValue(MaxTextProperty); }
      set { SetValue(MaxTextProperty, value); }
    }

    /// <summary>
    /// The MaxText property.
    /// </summary>
    public static readonly DependencyProperty MaxTextProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.MaxText),
      typeof(string),
      typeof(EngineeringSlider));

    /// <summary>
    /// Gets or sets the string used to display the middle value of the slider.
    /// </summary>
    public string MidText
    {
      get { return (string)GetValue(MidTextProperty); }
      set { SetValue(MidTextProperty, value); }
    }

    /// <summary>
    /// The MidText property.
    /// </summary>
    public static readonly DependencyProperty MidTextProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.MidText),
      typeof(string),
      typeof(EngineeringSlider));

    /// <summary>
    /// Gets or sets the string used to display the minimum value of the slider.
    /// </summary>
    public string MinText
    {
      get { return (string)GetValue(MinTextProperty); }
      set { SetValue(MinTextProperty, value); }
    }

    /// <summary>
    /// The MinText property.
    /// </summary>
    public static readonly DependencyProperty MinTextProperty = DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(c => c.MinText),
      typeof(string),
      typeof(EngineeringSlider));

    /// <summary>
    /// When the data context changes, subscribe to change events.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="e">Dependency property changed event args.</param>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      viewModelBase = e.NewValue as ViewModelBase;

      isLoaded = false;
      // Clearing disposes the existing subscriptions, so a replaced or disposed view model no
      // longer drives this slider.
      disposables.Clear();

      if (viewModelBase == null || viewModelBase.IsDisposed)
      {
        // New DataContext is not VM
        return;
      }

      if (IsLoaded)
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
        {
          if (IsLoaded)
          {
            OnLoaded(this, null);
          }
        }));
      }
    }

    /// <summary>
    /// When the control is loaded and is aware a property has changed, update the range if necessary.
    /// </summary>
    /// <param name="sender">The Sender object.</param>
    /// <param name="e">Routed event args.</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire before the DataContext is a live view model, and the later call does the
      // work.
      if (viewModelBase == null || viewModelBase.IsDisposed || isLoaded)
      {
        // The first time this is called the DataContext might not be set yet,
        // so exit and wait until this function is called again.
        return;
      }

      var expression = BindingOperations.GetBindingExpression(this, RangeProperty);

      // Return if the value hasn't been bound to the slider
      if (expression?.ResolvedSource == null)
      {
        return;
      }

      // Ranges are recomputed when the view model reports the property that the Range binding
      // resolved to, or when the display language changes. Culture changes are mapped to their
      // name only so that both streams share one element type.
      disposables.Add(viewModelBase.WhenPropertyChanged
        .Where(p => p.Equals(expression.ResolvedSourcePropertyName))
        .Merge(localizer.CultureChanged.Select(c => c.Name))
        .ObserveOn(synchronizer.MainScheduler)
        .Subscribe(_ => UpdateRanges(this, Range)));

      // Marks the subscription as made, so repeated Loaded events do not add duplicates until
      // Unloaded or a DataContext change resets the flag.
      isLoaded = true;
    }

    /// <summary>
    /// When the control is unloaded, reset the synch properties.
    /// </summary>
    /// <param name="sender">The Sender object.</param>
    /// <param name="e">Routed event args.</param>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      isLoaded = false;
      // Disposes the subscriptions so that an unloaded slider stops reacting to view model and
      // culture events.
      disposables.Clear();
    }

    /// <summary>
    /// Updates the minimum, maximum, smallchange, and largechange of the slider.
    /// </summary>
    /// <param name="slider">The specified slider.</param>
    /// <param name="range">The new range of the slider.</param>
    private static void UpdateRanges(EngineeringSlider slider, IRange<EngineeringNumber> range)
    {
      // Both ends are needed to set the bounds and the step sizes.
      if (slider == null || range?.Max == null || range.Min == null)
      {
        return;
      }

      // Ignore the value changed event when sliding min/max, otherwise bad things will happen
      slider.isVisibleProperty = true;
      var significantFigures = slider.SignificantFigures;
      bool useThousandSeparator = slider.UseThousandSeparator;

      // A NaN or infinite end cannot be a slider bound, so the text still shows the ends but the
      // track collapses to 0..0.
      if (float.IsNaN(range.Max.Value) || float.IsNaN(range.Min.Value) || float.IsInfinity(range.Max.Value) || float.IsInfinity(range.Min.Value))
      {
        slider.MaxText = range.Max.ToString(significantFigures, true, useThousandSeparator);
        slider.MinText = range.Min.ToString(significantFigures, true, useThousandSeparator);
        slider.Maximum = 0;
        slider.Minimum = 0;
        return;
      }
      else
      {
        slider.MaxText = range.Max.ToString(significantFigures, true, useThousandSeparator);
        slider.MinText = range.Min.ToString(significantFigures, true, useThousandSeparator);
        slider.Maximum = (double)range.Max.Value;
        slider.Minimum = (double)range.Min.Value;

        // Uses the range's SmallestAbsolute when it is at least 1E-10, otherwise 1/2048 of the
        // summed magnitudes of the ends. For a range of -1 to 1 that gives 2/2048 ≈ 0.000977.
        var smallestChange = range.SmallestAbsolute != null && range.SmallestAbsolute.Value >= 1E-10 ?
          range.SmallestAbsolute.Value : Math.Abs(Math.Abs(slider.Maximum) + Math.Abs(slider.Minimum)) / 2048;

        // A large step is 1/128 of the summed magnitudes of the ends. For -1 to 1 that is 2/128 =
        // 0.015625, which is 16 small steps when the 1/2048 default applies.
        var largeChange = Math.Abs(Math.Abs(slider.Maximum) + Math.Abs(slider.Minimum)) / 128;

        // Round to whole numbers when no significant figures are set
        if (significantFigures == 0)
        {
          // With whole-number display, a range of 0 to 100 gives a large step of 0.78, which
          // rounds to 1, and a small step of 0.049, which rounds to 0 and is then raised to 1E-10.
          largeChange = Math.Round(largeChange);
          smallestChange = Math.Round(smallestChange);

          // In case a change ends up with 0, set it to the minimum
          largeChange = Math.Max(largeChange, 1E-10);
          smallestChange = Math.Max(smallestChange, 1E-10);
        }

        // Min and Max keep SmallChange no larger than LargeChange even when SmallestAbsolute
        // exceeds the computed large step.
        slider.SmallChange = Math.Min(smallestChange, largeChange);
        slider.LargeChange = Math.Max(smallestChange, largeChange);
        slider.TickPlacement = TickPlacement.None;
      }

      // From here on, value changes count as user moves again.
      slider.isVisibleProperty = false;
      slider.IsSnapToTickEnabled = false;
    }

    /// <summary>
    /// Sets the number from the new slider value when it lies outside the dead zone.
    /// </summary>
    /// <param name="oldValue">The previous value.</param>
    /// <param name="newValue">The new value.</param>
    protected override void OnValueChanged(double oldValue, double newValue)
    {
      base.OnValueChanged(oldValue, newValue);
      // Value changes are not reported without a range, while sliders are synchronizing, or while
      // bounds are being updated.
      if (Range == null || isSynchronizing || isVisibleProperty)
        return;

      if (!DeadZoneCheck((float)newValue))
      {
        return;
      }

      // The new number keeps the unit of the current number, or takes the unit of the range
      // maximum when there is none.
      var engineeringNumber = new EngineeringNumber((float)newValue, Number?.Unit != null ? Number.Unit : Range.Max.Unit);
      // Setting Number and raising NumberChanged are marshalled to the main thread.
      synchronizer.InvokeOnMainThread(() => SetSlider(engineeringNumber));
    }

    /// <summary>
    /// Determines whether the specified value lies outside the dead zone around the current slider number value.
    /// </summary>
    /// <param name="val">The specified value.</param>
    /// <returns>True if there is no number yet, or the value differs from the number by more than the small change, or lies near either end of the range; false if it is equal to the number.</returns>
    private bool DeadZoneCheck(float val)
    {
      // The checks run in order and the last one overrides the others. A value within 1E-12 of the
      // current number is always rejected, even at the range ends. For example, with SmallChange
      // 0.01 and Number 0.5, a value of 0.505 is rejected, while 0.52, or any value within 0.01 of
      // either end, is accepted.
      bool isValid = false;
      // With no number yet, any value is accepted so that the first move is always reported.
      if (Number == null)
      {
        isValid = true;
        return isValid;
      }

      if (Math.Abs(val - Number.Value) > SmallChange)
      {
        isValid = true;
      }

      if (val > Range.Max.Value - (float)SmallChange)
      {
        isValid = true;
      }

      if (val < Range.Min.Value + (float)SmallChange)
      {
        isValid = true;
      }

      if (Math.Abs(val - Number.Value) < 1E-12)
      {
        isValid = false;
      }

      return isValid;
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
      // One wheel notch is a Delta of 120 and moves one LargeChange. Integer division means a
      // Delta below 120 moves nothing, and a Delta of 240 moves two steps.
      var change = Math.Sign(e.Delta) * Math.Abs(e.Delta / 120) * LargeChange;
      this.Value += change;
      base.OnPreviewMouseWheel(e);
    }

    /// <summary>
    /// Updates the number property.
    /// </summary>
    /// <param name="number">The new number.</param>
    private void SetSlider(EngineeringNumber number)
    {
      Number = number;
      // Raised after Number is set, so handlers read the new value.
      NumberChanged?.Invoke();
    }
  }
}
