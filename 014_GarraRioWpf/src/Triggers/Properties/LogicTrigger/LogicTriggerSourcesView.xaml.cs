/*
 * Opens one popup window showing PopupContent beside AddButton. It closes that popup when the
 * window deactivates, when Escape or Return is pressed in it, or when the view unloads. The
 * popupWindow field is the shared state: OpenPopupWindow refuses to open while it is set, and
 * Cleanup detaches handlers, pops the window down and clears the field.
 */
namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.Services.PopupService;
using Velbebex.MVVM.IoC;
using ApplicationId = Velbebex.MVVM.IoC.ApplicationId;
using Helpers.PopupService;

internal sealed partial class LogicTriggerSourcesView
{
    /// <summary>
    /// Resolved once for the type with the GarraRio application id, so all instances share it.
    /// </summary>
    private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>(ConverterSupport.ApplicationId.GarraRio);

    private PopupWindow? popupWindow;

    public LogicTriggerSourcesView()
    {
        this.InitializeComponent();
        this.Unloaded += this.OnUnloaded;
    }

    private void OnUnloaded(object? sender, RoutedEventArgs e)
    {
        this.Cleanup(sender, e);
        this.Unloaded -= this.OnUnloaded;
    }

    private bool OpenPopupWindow()
    {
        var popupWindow = this.popupWindow;
        // A popup is already open, so nothing new opens and the click stays unhandled.
        if (popupWindow is not null)
            return false;

        this.popupWindow = PopupService.ShowPopupWindow(this.PopupContent, new DependencyPropertyPopupSettings
        {
            HasTitleBar = false,
            CanPopOut = false,
            ShowInitiallyAsPoppedOut = true,
            Positions = new List<IPopupPosition>
            {
                new PopupPosition(new PopupParent(this.AddButton), 0)
                {
                    ParentRelation = PopupRelation.OppositeTarget,
                    ChildRelation = PopupRelation.ChildByTarget
                }
            }
        }) as PopupWindow;

        // The as-cast yields null if the service returns another type, and then nothing is
        // tracked.
        if (this.popupWindow is null)
            return false;

        // The popup gets this view's DataContext, so its bindings use the same model.
        this.popupWindow.DataContext = this.DataContext;

        this.popupWindow.Deactivated += this.Cleanup;
        this.popupWindow.KeyDown += this.PopupKeyDown;

        return true;
    }

    private void PopupKeyDown(object sender, KeyEventArgs e)
    {
        var key = e.Key;
        if (key is not (Key.Escape or Key.Return))
            return;

        this.Cleanup(sender, e);
    }

    private void Cleanup(object? sender, EventArgs e)
    {
        var popupWindow = this.popupWindow;
        if (popupWindow is null)
            return;

        popupWindow.Deactivated -= this.Cleanup;
        popupWindow.KeyDown -= this.PopupKeyDown;

        // PopDown is skipped when the window has already closed.
        if (!popupWindow.IsClosed)
            PopupService.PopDown(popupWindow);
        // Clearing the field lets the next click open a fresh popup.
        this.popupWindow = null;
    }

    private void OpenPopup(object sender, MouseButtonEventArgs e)
    {
        e.Handled = this.OpenPopupWindow();
    }
}
