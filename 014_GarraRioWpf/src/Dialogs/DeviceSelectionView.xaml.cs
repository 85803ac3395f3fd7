/*
 * Code-behind for a device selection dialog that keeps the OK, Refresh and Cancel buttons in step
 * with the list selection and the view model's state. The constructor wires list and data context
 * events. When a DeviceSelectionViewModel arrives as data context, the view subscribes to its
 * DialogOpen, Opening and disposing notifications. Selecting an item that has a Variant ties the
 * OK button to that item's Enabled value. Both the OK click and Enter run the selected item's
 * OpenDevice command.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.ViewModels.Dialogs;
using UserControl = System.Windows.Controls.UserControl;

namespace GarraRio.Wpf.Dialogs
{
  internal sealed partial class DeviceSelectionView : UserControl
  {
#region public ctors

    public DeviceSelectionView()
    {
      InitializeComponent();
      DataContextChanged += OnDataContextChanged;
      DeviceList.SelectionChanged += OnSelectionChanged;
      // There's no way to use a generic method to subscribe to an event and by using the designated method event it creates a memory leak
      // when the view is disposed as the event handler has to be removed explicitly which is currently not done
      ((INotifyCollectionChanged)DeviceList.Items).CollectionChanged += OnDeviceListCollectionChanged;
    }

#endregion

#region other methods

    private void OnDeviceListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Remove actions go to the else branch; any other action only auto-selects while nothing is
      // selected.
      if (e.Action != NotifyCollectionChangedAction.Remove)
      {
        if (DeviceList.SelectedIndex == -1)
        {
          switch (e.Action)
          {
            case NotifyCollectionChangedAction.Add:
            {
              if (DeviceList.Items.Count >= 1)
              {
                // Only the item at index 0 is checked, whichever item was added, and it is
                // selected only if its DeviceState is Closed or Closing.
                DeviceItemViewModel deviceItem = DeviceList.Items.GetItemAt(0) as DeviceItemViewModel;
                if (deviceItem != null && (deviceItem.DeviceState == DeviceInstanceState.Closed || deviceItem.DeviceState == DeviceInstanceState.Closing))
                {
                  DeviceList.SelectedItem = deviceItem;
                  DeviceList.Focus();
                }
              }
              break;
            }
          }
        }
      }
      else
      {
        // With an empty list the current item is cleared and OK is disabled; a selection index
        // outside the remaining range also disables OK.
        if (DeviceList.Items.Count == 0)
        {
          DeviceList.Items.MoveCurrentTo(null);
          OkBtn.IsEnabled = false;
        }
        else if (DeviceList.SelectedIndex < 0 || DeviceList.SelectedIndex >= DeviceList.Items.Count)
          OkBtn.IsEnabled = false;
      }
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only the first added DeviceItemViewModel is handled, because both paths return.
      foreach (DeviceItemViewModel deviceItemAdded in e.AddedItems.OfType<DeviceItemViewModel>())
      {
        if (deviceItemAdded.Variant != null)
        {
          // The previous item's Enabled subscription is disposed so only the current selection
          // drives the OK button.
          _deviceItemSubscription?.Dispose();
          _deviceItemSubscription = new CompositeDisposable
          {
            ViewModelBaseExtensions.AttachMethodUp(deviceItemAdded, () => deviceItemAdded.Enabled, enabled => DeviceItemEnabledChanged(deviceItemAdded))
          };
          // Sets OK from the item's current Enabled value right away, without waiting for a change
          // notification.
          DeviceItemEnabledChanged(deviceItemAdded);
          return;
        }

        // if a device item was removed but it is still in the device item collection select the item (otherwise the selection is lost) 
        if (e.RemovedItems.Count == 1 && e.RemovedItems[0] is DeviceItemViewModel deviceItem && deviceItem.Variant != null)
          DeviceList.SelectedItem = deviceItem;
        return;
      }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Other data context values are ignored, and the previously stored view model is kept.
      if (!(e.NewValue is DeviceSelectionViewModel deviceSelectionVm))
        return;

      _viewModel = deviceSelectionVm;
      // DialogOpen is set to true only for the first view model assigned; later assignments leave
      // it unchanged.
      if (!_initialized)
      {
        _initialized = true;
        _viewModel.DialogOpen = true;
      }

      // Clear disposes the old subscriptions, so swapping the data context does not stack handlers
      // on several view models.
      _serviceViewModelSubscription.Clear();
      _serviceViewModelSubscription.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.DialogOpen, OnDialogOpenChanged));
      _serviceViewModelSubscription.Add(_viewModel.WhenDisposing.Subscribe((x) => OnViewModelDisposing()));
      _serviceViewModelSubscription.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.Opening, OnViewModelOpeningChanged));
    }

    private void OnViewModelDisposing()
    {
      _serviceViewModelSubscription.Clear();
      _deviceItemSubscription?.Dispose();
    }

    private void DeviceItemEnabledChanged(DeviceItemViewModel item) => OkBtn.IsEnabled = item.Enabled;

    /// <summary>
    /// True is ignored; only a change to false closes the view model.
    /// </summary>
    private void OnDialogOpenChanged(bool open)
    {
      if (open)
        return;
      // window has been closed, e.g. ESC
      _viewModel.CloseCommand.Execute(null);
    }

    private void OnViewModelOpeningChanged(bool opening)
    {
      // While opening, Refresh, Cancel and OK are all disabled. Otherwise OK is also disabled for
      // a selected non-demo item whose Enabled is false; for example, with opening false and such
      // an item selected, Refresh and Cancel are enabled but OK is not.
      var enabled = opening == false;
      DeviceItemViewModel deviceItem = DeviceList.SelectedItem as DeviceItemViewModel;
      RefreshBtn.IsEnabled = enabled;
      CancelBtn.IsEnabled = enabled;
      if (deviceItem != null && deviceItem.IsDemo == false && deviceItem.Enabled == false)
        enabled = false;
      OkBtn.IsEnabled = enabled;
    }

    private void OkBtnOnClick(object sender, RoutedEventArgs e)
    {
      Open();
    }

    private void DeviceList_OnKeyDown(object sender, KeyEventArgs e)
    {
      // Enter follows the OK button's state, so it cannot open a device while OK is disabled.
      if (e.Key == Key.Enter && OkBtn.IsEnabled)
        Open();
    }

    private void Open()
    {
      DeviceItemViewModel deviceItemViewModel = DeviceList.SelectedItem as DeviceItemViewModel;
      deviceItemViewModel?.OpenDevice.Execute(null);
    }

    private void DeviceList_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (!(e.OriginalSource is UIElement originalSource))
        return;
      // Maps the clicked element to its list container; clicks outside an item, or on an item
      // without a Variant, leave the selection alone.
      ListBoxItem listBoxItem = ItemsControl.ContainerFromElement(DeviceList, originalSource) as ListBoxItem;
      DeviceItemViewModel deviceItemViewModel = listBoxItem?.Content as DeviceItemViewModel;
      if (deviceItemViewModel?.Variant == null)
        return;
      if (!listBoxItem.IsSelected)
        DeviceList.SelectedItem = listBoxItem.Content;
      listBoxItem.Focus();
    }

    #endregion

    #region private fields from ctors

    /// <summary>
    /// Holds the view model subscriptions; it is cleared, not replaced, on each data context
    /// change.
    /// </summary>
    private readonly CompositeDisposable _serviceViewModelSubscription = new CompositeDisposable();
    private CompositeDisposable _deviceItemSubscription;

    #endregion

    #region private non consts

    private DeviceSelectionViewModel _viewModel;
    /// <summary>
    /// Guards the one-time DialogOpen assignment.
    /// </summary>
    private bool _initialized = false;

    #endregion
  }
}
