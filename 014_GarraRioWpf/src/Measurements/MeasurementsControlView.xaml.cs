/*
 * User control that lists measurements to add, and exposes the group name, a basic flag and the
 * measurement collection as dependency properties for XAML binding. Pressing Enter in the list
 * runs the selected item's add command. Mouse-wheel input over the list is re-raised on its parent
 * instead of scrolling the list itself. The load, unload and window-close handlers do nothing
 * beyond detaching themselves.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Measurements;

namespace GarraRio.Wpf.Measurements;

/// <summary>
///     Generic Control for Creating a Group of Measurement Lozenges
/// </summary>
internal partial class MeasurementsControlView : UserControl
{
    /// <summary>
    /// Property names come from the typed expression, so they match the CLR wrappers below;
    /// HasBasic defaults to false.
    /// </summary>
    public static readonly DependencyProperty HasBasicProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(parm =>
                parm.HasBasic), typeof(bool),
            typeof(MeasurementsControlView), new PropertyMetadata(false));
    public static readonly DependencyProperty GroupNameResourceIdProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(parm =>
                parm.GroupNameResourceId),
            typeof(string), typeof(MeasurementsControlView), new PropertyMetadata(null!));
    /// <summary>
    /// Registered with no metadata, so the collection is null until it is set or bound.
    /// </summary>
    public static readonly DependencyProperty MeasurementsProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(parm =>
                parm.Measurements),
            typeof(EventSourceCollection<MeasurementAddViewModel>),
            typeof(MeasurementsControlView));
    public bool HasBasic
    {
        get => (bool)GetValue(HasBasicProperty);
        set => SetValue(HasBasicProperty, value);
    }

    public string GroupNameResourceId
    {
        get => (string)GetValue(GroupNameResourceIdProperty);
        set => SetValue(GroupNameResourceIdProperty, value);
    }

    public EventSourceCollection<MeasurementAddViewModel> Measurements
    {
        get => (EventSourceCollection<MeasurementAddViewModel>)GetValue(MeasurementsProperty);
        set => SetValue(MeasurementsProperty, value);
    }

    public MeasurementsControlView()
    {
        InitializeComponent();
        Loaded += MeasurementsControlView_Loaded;
        Unloaded += MeasurementsControlView_Unloaded;
    }

    private void MeasurementsControlView_Unloaded(object? sender, RoutedEventArgs e)
    {
        // Detaches itself, so it runs on the first unload only.
        Unloaded -= MeasurementsControlView_Unloaded;

    }

    private void MeasurementsControlView_Loaded(object? sender, RoutedEventArgs e)
    {
        // GetWindow returns null when the control is not in a window, and then no Closed handler
        // is attached.
        Window? window = Window.GetWindow(this);
        if (window == null)
        {
            return;
        }

        void OnWindowClosed(object? sender, EventArgs e)
        {
            window.Closed -= OnWindowClosed;
        }

        window.Closed += OnWindowClosed;
    }

    private void MeasurementsList_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        AddSelectedMeasurementIfExists();
    }

    private void AddSelectedMeasurementIfExists()
    {
        // No selection, or an item of another type, makes Enter do nothing.
        MeasurementAddViewModel? selected = MeasurementsList.SelectedItem as MeasurementAddViewModel;
        if (selected == null)
        {
            return;
        }

        selected.AddMeasurementCommand.Execute(null);
    }

    private void MeasurementsList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is not ListView ctrl)
        {
            return;
        }

        if (e.Handled)
        {
            return;
        }

        // The original event is marked handled first so the list doesn't scroll. A fresh copy with
        // the same delta is sent to the parent, so an enclosing scroller can move instead. With no
        // UIElement parent, the wheel input is consumed and nothing else receives it.
        e.Handled = true;
        MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };
        UIElement? parent = ctrl.Parent as UIElement;
        if (parent == null)
        {
            return;
        }

        parent.RaiseEvent(eventArg);
    }
}
