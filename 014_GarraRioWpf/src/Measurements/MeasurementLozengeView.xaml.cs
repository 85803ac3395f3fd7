/*
 * List item that wires up a settings popup in code. The constructor fixes the popup's options, and
 * each new view model supplies an auto-pop flag. Once the delete-group control loads, the popup is
 * anchored to it and, if the flag is set, opened once through the click handler. An inner grid's
 * minimum width only ever grows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.Measurements;

namespace GarraRio.Wpf.Measurements;

/// <summary>
///     Interaction logic for MeasurementLozengeView.xaml
/// </summary>
internal partial class MeasurementLozengeView : ListViewItem
{
    /// <summary>
    /// Cleared after one auto-open, so later Loaded events don't reopen the popup.
    /// </summary>
    private bool _shouldAutoPop;
    public MeasurementLozengeView()
    {
        InitializeComponent();
        MeasurementSettingsPopup.CanMaximize = false;
        MeasurementSettingsPopup.TitleIsResourceId = false;
        MeasurementSettingsPopup.PopupTitle = string.Empty;
        MeasurementSettingsPopup.CanPopOut = false;
        MeasurementSettingsPopup.UseParentWidth = true;
        MeasurementSettingsPopup.OffsetFromParent = 10;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // A null context leaves the earlier flag unchanged.
        MeasurementLozengeViewModel? vm = (MeasurementLozengeViewModel?)e.NewValue;
        if (vm == null)
        {
            return;
        }

        _shouldAutoPop = vm.ShouldAutoPop;
    }

    /// <summary>
    /// Also called with a null event from the Loaded handler; in that case only the popup call
    /// runs.
    /// </summary>
    private void MeasurementSettingsView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        MeasurementSettingsPopup.HandleParentClick(e);
        if (e == null)
        {
            return;
        }

        e.Handled = true;
    }

    private void DeleteGroupControlInnerGrid_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        Size previousSize = e.PreviousSize;

        void Set()
        {
            if (sender is not FrameworkElement innerGrid)
            {
                return;
            }

            // Only growth counts: widening from 120 to 150 sets MinWidth to 150, so a later shrink
            // to 130 still stays at 150.
            if (!(previousSize.Width < e.NewSize.Width))
            {
                return;
            }

            innerGrid.MinWidth = e.NewSize.Width;
        }

        Set();
    }

    private void DeleteGroupControl_OnLoaded(object? sender, RoutedEventArgs e)
    {

        // Two placements are anchored to the loaded control: its left edge against the popup's
        // right edge, and both bottoms aligned.
        MeasurementSettingsPopup.Positions = new List<IPopupPosition>
        {
            new PopupPosition(new PopupParent(sender as FrameworkElement), 0)
            {
                ParentRelation = PopupRelation.Left,
                ChildRelation = PopupRelation.Right,
                Offset = 4
            },
            new PopupPosition(new PopupParent(sender as FrameworkElement), 0)
            {
                ParentRelation = PopupRelation.Bottom,
                ChildRelation = PopupRelation.Bottom,
                Offset = -1
            }
        };

        MeasurementSettingsPopup.UpdatePosition();

        if (!_shouldAutoPop)
        {
            return;
        }

        MeasurementSettingsView_PreviewMouseLeftButtonDown(this, null);
        _shouldAutoPop = false;
    }
}
