/*
 * Hosts two stacked up/down pairs, top and bottom, each driven by ICommand dependency properties
 * that the caller sets. When the control loads, each non-null command gets a new
 * RepeatInputService built on it, a CanExecuteChanged subscription and a bool flag seeded from
 * CanExecute that markup can bind to. Unloading removes the subscription and disposes that
 * service. The commands must be assigned, and DataContext must be non-null, by the time Loaded
 * fires; otherwise that pair gets no service and its flag keeps its default of true. Turning the
 * mouse wheel runs one of the four commands, chosen by which half of the control is under the
 * pointer and the sign of the wheel delta.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;

namespace GarraRio.Wpf.Controls;

internal sealed partial class DoubleUpDownGroup : ContentControl
{
    /// <summary>
    /// Wiring waits for Loaded because properties assigned in markup or by bindings are only set
    /// after the constructor returns. Loaded can also fire again after Unloaded, which is what lets
    /// the setup repeat.
    /// </summary>
    public DoubleUpDownGroup()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// The four blocks are independent: a null command skips only its own pair, so a control with
    /// just a top pair still works. Each block reads CanExecute once after subscribing.
    /// CanExecuteChanged only reports later changes, so without that read the flag would stay at
    /// its default of true.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // A null DataContext skips all four pairs, even for commands that were set directly rather
        // than bound. OnUnloaded makes the same check, so setup and teardown cover the same cases.
        if (DataContext is null)
            return;

        // Top Up Button
        if (TopUpCommand is not null)
        {
            // This runs on every load, so after a reload the property holds a fresh service in
            // place of the one disposed at the last unload.
            TopUpRepeatService = new(TopUpCommand);
            TopUpCommand.CanExecuteChanged += OnTopUpCommand_OnCanExecuteChanged;
            TopUpCommandCanExecute = TopUpCommand.CanExecute(null);
        }

        // Bottom Up Button
        if (BottomUpCommand is not null)
        {
            BottomUpRepeatService = new(BottomUpCommand);
            BottomUpCommand.CanExecuteChanged += OnBottomUpCommand_OnCanExecuteChanged;
            BottomUpCommandCanExecute = BottomUpCommand.CanExecute(null);
        }

        // Top Down Button
        if (TopDownCommand is not null)
        {
            TopDownRepeatService = new(TopDownCommand);
            TopDownCommand.CanExecuteChanged += OnTopDownCommand_OnCanExecuteChanged;
            TopDownCommandCanExecute = TopDownCommand.CanExecute(null);
        }

        // Bottom Down Button
        if (BottomDownCommand is not null)
        {
            BottomDownRepeatService = new(BottomDownCommand);
            BottomDownCommand.CanExecuteChanged += OnBottomDownCommand_OnCanExecuteChanged;
            BottomDownCommandCanExecute = BottomDownCommand.CanExecute(null);
        }
    }

    /// <summary>
    /// The sender is ignored and the command is read again from the property. If that property has
    /// been cleared to null by then, the flag becomes false instead of throwing. The other three
    /// handlers follow the same pattern for their own pair.
    /// </summary>
    private void OnTopUpCommand_OnCanExecuteChanged(object sender, EventArgs e) => TopUpCommandCanExecute = TopUpCommand?.CanExecute(null) ?? false;

    private void OnBottomUpCommand_OnCanExecuteChanged(object sender, EventArgs e) => BottomUpCommandCanExecute = BottomUpCommand?.CanExecute(null) ?? false;

    private void OnTopDownCommand_OnCanExecuteChanged(object sender, EventArgs e) => TopDownCommandCanExecute = TopDownCommand?.CanExecute(null) ?? false;

    private void OnBottomDownCommand_OnCanExecuteChanged(object sender, EventArgs e) => BottomDownCommandCanExecute = BottomDownCommand?.CanExecute(null) ?? false;

    #region Unloaded

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Both handlers stay attached, so when the control is loaded again (for example when a
        // tab is shown again) OnLoaded creates new repeat services and subscribes again.

        if (DataContext is null)
            return;

        // Top Up Button
        if (TopUpCommand is not null)
        {
            // Removing the handler stops this control from updating its flag in response to the
            // command's CanExecuteChanged while it is unloaded.
            TopUpCommand.CanExecuteChanged -= OnTopUpCommand_OnCanExecuteChanged;
            // The null-conditional covers a command that was assigned after Loaded, when no
            // service was created for it. The disposed instance stays in the property until the
            // next Loaded replaces it.
            TopUpRepeatService?.Dispose();
        }

        // Bottom Up Button
        if (BottomUpCommand is not null)
        {
            BottomUpCommand.CanExecuteChanged -= OnBottomUpCommand_OnCanExecuteChanged;
            BottomUpRepeatService?.Dispose();
        }

        // Top Down Button
        if (TopDownCommand is not null)
        {
            TopDownCommand.CanExecuteChanged -= OnTopDownCommand_OnCanExecuteChanged;
            TopDownRepeatService?.Dispose();
        }

        // Bottom Down Button
        if (BottomDownCommand is not null)
        {
            BottomDownCommand.CanExecuteChanged -= OnBottomDownCommand_OnCanExecuteChanged;
            BottomDownRepeatService?.Dispose();
        }
    }

    #endregion

    #region Dependency Properties 

    /// <summary>
    /// Each registration takes its name from a lambda over the matching CLR property, passed to
    /// GetPropertyNameFromTypedExpression, instead of a string literal. ContainerControl has no
    /// metadata default, so it is null until set.
    /// </summary>
    public static readonly DependencyProperty ContainerControlProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((d) => d.ContainerControl)).GetPropertyNameFromTypedExpression(),
        typeof(UserControl),
        typeof(DoubleUpDownGroup)
    );

    /// <summary>
    /// Wrappers like this one must keep using their own field, because WPF bindings and styles call
    /// GetValue and SetValue directly and bypass the wrapper.
    /// </summary>
    public UserControl ContainerControl
    {
        get { return (UserControl)GetValue(ContainerControlProperty); }
        set { SetValue(ContainerControlProperty, value); }
    }

    #endregion

    #region Top Up Command Dependency Properties

    /// <summary>
    /// No default metadata, so this is null until set. OnLoaded reads it only at load time, so a
    /// command assigned after the control has loaded is not wired until the next Loaded.
    /// </summary>
    public static readonly DependencyProperty TopUpCommandProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopUpCommand)).GetPropertyNameFromTypedExpression(),
        typeof(ICommand),
        typeof(DoubleUpDownGroup)
    );

    /// <summary>
    /// Holds the service that OnLoaded builds on TopUpCommand. As a dependency property, it raises
    /// change notifications, so bindings pick up each instance swapped in on reload.
    /// </summary>
    public static readonly DependencyProperty TopUpRepeatServiceProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopUpRepeatService)).GetPropertyNameFromTypedExpression(),
        typeof(RepeatInputService),
        typeof(DoubleUpDownGroup)
    );

    public ICommand TopUpCommand
    {
        get { return (ICommand)GetValue(TopUpCommandProperty); }
        set { SetValue(TopUpCommandProperty, value); }
    }

    public RepeatInputService TopUpRepeatService
    {
        get { return (RepeatInputService)GetValue(TopUpRepeatServiceProperty); }
        set { SetValue(TopUpRepeatServiceProperty, value); }
    }

    /// <summary>
    /// Defaults to true, so with a null command, or before Loaded, the pair reads as enabled. After
    /// Loaded it follows TopUpCommand.CanExecute(null).
    /// </summary>
    public static readonly DependencyProperty TopUpCommandCanExecuteProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopUpCommandCanExecute)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new PropertyMetadata(true)
    );

    public bool TopUpCommandCanExecute
    {
        get { return (bool)GetValue(TopUpCommandCanExecuteProperty); }
        set { SetValue(TopUpCommandCanExecuteProperty, value); }
    }

    #endregion

    #region Bottom Up Command Dependency Properties

    /// <summary>
    /// Same trio as the top-up pair: command, service and flag, serving the bottom half when the
    /// wheel delta is positive.
    /// </summary>
    public static readonly DependencyProperty BottomUpCommandProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomUpCommand)).GetPropertyNameFromTypedExpression(),
        typeof(ICommand),
        typeof(DoubleUpDownGroup)
    );

    public static readonly DependencyProperty BottomUpRepeatServiceProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomUpRepeatService)).GetPropertyNameFromTypedExpression(),
        typeof(RepeatInputService),
        typeof(DoubleUpDownGroup)
    );

    public ICommand BottomUpCommand
    {
        get { return (ICommand)GetValue(BottomUpCommandProperty); }
        set { SetValue(BottomUpCommandProperty, value); }
    }

    public RepeatInputService BottomUpRepeatService
    {
        get { return (RepeatInputService)GetValue(BottomUpRepeatServiceProperty); }
        set { SetValue(BottomUpRepeatServiceProperty, value); }
    }

    public static readonly DependencyProperty BottomUpCommandCanExecuteProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomUpCommandCanExecute)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new PropertyMetadata(true)
    );

    public bool BottomUpCommandCanExecute
    {
        get { return (bool)GetValue(BottomUpCommandCanExecuteProperty); }
        set { SetValue(BottomUpCommandCanExecuteProperty, value); }
    }

    #endregion

    #region Top Down Command Dependency Properties

    /// <summary>
    /// Same trio again, for the top half when the delta is zero or negative.
    /// </summary>
    public static readonly DependencyProperty TopDownCommandProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopDownCommand)).GetPropertyNameFromTypedExpression(),
        typeof(ICommand),
        typeof(DoubleUpDownGroup)
    );

    public static readonly DependencyProperty TopDownRepeatServiceProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopDownRepeatService)).GetPropertyNameFromTypedExpression(),
        typeof(RepeatInputService),
        typeof(DoubleUpDownGroup)
    );

    public ICommand TopDownCommand
    {
        get { return (ICommand)GetValue(TopDownCommandProperty); }
        set { SetValue(TopDownCommandProperty, value); }
    }

    public RepeatInputService TopDownRepeatService
    {
        get { return (RepeatInputService)GetValue(TopDownRepeatServiceProperty); }
        set { SetValue(TopDownRepeatServiceProperty, value); }
    }

    public static readonly DependencyProperty TopDownCommandCanExecuteProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.TopDownCommandCanExecute)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new PropertyMetadata(true)
    );

    public bool TopDownCommandCanExecute
    {
        get { return (bool)GetValue(TopDownCommandCanExecuteProperty); }
        set { SetValue(TopDownCommandCanExecuteProperty, value); }
    }

    #endregion

    #region Bottom Down Command Dependency Properties

    /// <summary>
    /// Last trio, for the bottom half when the delta is zero or negative.
    /// </summary>
    public static readonly DependencyProperty BottomDownCommandProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomDownCommand)).GetPropertyNameFromTypedExpression(),
        typeof(ICommand),
        typeof(DoubleUpDownGroup)
    );

    public static readonly DependencyProperty BottomDownRepeatServiceProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomDownRepeatService)).GetPropertyNameFromTypedExpression(),
        typeof(RepeatInputService),
        typeof(DoubleUpDownGroup)
    );

    public ICommand BottomDownCommand
    {
        get { return (ICommand)GetValue(BottomDownCommandProperty); }
        set { SetValue(BottomDownCommandProperty, value); }
    }

    public RepeatInputService BottomDownRepeatService
    {
        get { return (RepeatInputService)GetValue(BottomDownRepeatServiceProperty); }
        set { SetValue(BottomDownRepeatServiceProperty, value); }
    }

    public static readonly DependencyProperty BottomDownCommandCanExecuteProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((p) => p.BottomDownCommandCanExecute)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new PropertyMetadata(true)
    );

    public bool BottomDownCommandCanExecute
    {
        get { return (bool)GetValue(BottomDownCommandCanExecuteProperty); }
        set { SetValue(BottomDownCommandCanExecuteProperty, value); }
    }

    #endregion

    #region Common Dependency Properties

    /// <summary>
    /// Defaults to false. ShowBorder below defaults to true.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((d) => d.IsSelected)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new UIPropertyMetadata(false)
    );

    /// <summary>
    /// The default is a uniform radius on all four corners, built from
    /// CornerRadii.CornerRadiusNormal cast to double for the CornerRadius constructor.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((d) => d.CornerRadius)).GetPropertyNameFromTypedExpression(),
        typeof(CornerRadius),
        typeof(DoubleUpDownGroup),
        new UIPropertyMetadata(new CornerRadius((double)CornerRadii.CornerRadiusNormal))
    );

    public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((d) => d.ShowBorder)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(DoubleUpDownGroup),
        new UIPropertyMetadata(true)
    );

    /// <summary>
    /// Typed as int with a default of 44, so assigned values must be whole numbers. Passing a boxed
    /// double to SetValue fails the property's type check.
    /// </summary>
    public static readonly DependencyProperty UpDownButtonWidthProperty = DependencyProperty.Register(
        ((Expression<Func<DoubleUpDownGroup, object>>)((d) => d.UpDownButtonWidth)).GetPropertyNameFromTypedExpression(),
        typeof(int),
        typeof(DoubleUpDownGroup),
        new UIPropertyMetadata(44)
    );

    public bool IsSelected
    {
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }

    public CornerRadius CornerRadius
    {
        get { return (CornerRadius)GetValue(CornerRadiusProperty); }
        set { SetValue(CornerRadiusProperty, value); }
    }

    public bool ShowBorder
    {
        get { return (bool)GetValue(ShowBorderProperty); }
        set { SetValue(ShowBorderProperty, value); }
    }

    public int UpDownButtonWidth
    {
        get { return (int)GetValue(UpDownButtonWidthProperty); }
        set { SetValue(UpDownButtonWidthProperty, value); }
    }

    #endregion

    /// <summary>
    /// Overriding the tunnelling preview lets the control see wheel input before its children do.
    /// Example: with ActualHeight 60 the split is at 30. A notch up (Delta +120) at Y = 12 runs
    /// TopUpCommand, while a notch down at Y = 45 runs BottomDownCommand. Execute gets a null
    /// parameter, the same argument the handlers pass to CanExecute.
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        var position = e.MouseDevice.GetPosition(this);
        // The test below is strict less-than, so a pointer exactly on the midline, such as Y = 30
        // of 60, counts as the bottom half. A Delta of 0 falls into the else branches and counts
        // as down.
        var height = ActualHeight / 2;

        // Top
        if (position.Y < height)
        {
            // Up
            if (e.Delta > 0)
                TopUpCommand?.Execute(null);
            // Down
            else
                TopDownCommand?.Execute(null);
        }
        // Bottom
        else
        {
            // Up
            if (e.Delta > 0)
                BottomUpCommand?.Execute(null);
            // Down
            else
                BottomDownCommand?.Execute(null);
        }

        // The event is marked handled even when the chosen command is null. This means an
        // enclosing ScrollViewer does not also scroll while the pointer is over this control.
        e.Handled = true;
    }
}
