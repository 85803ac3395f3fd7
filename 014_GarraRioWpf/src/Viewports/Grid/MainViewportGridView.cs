/*
 * Shows the grids in a main view model's ViewportGrids collection. The first grid becomes this
 * control's content, and each later one opens in its own floating window. Collection changes drive
 * adding and removing, and each floating window is tracked with its view model and view so that
 * removal can find and close it. When a user closes a window, the close is cancelled and handed to
 * the grid's CloseGrid command; the window actually closes only in RemoveGrid, after its Closing
 * handler is unhooked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace GarraRio.Wpf.Viewports.Grid;

internal sealed class MainViewportGridView : UserControl
{
   /// <summary>
   /// Resolved once for the type; a pending Request on either register overrides the default window
   /// placement in AddGrid.
   /// </summary>
   private static readonly ViewportRequestRegister TouchUtilLaunchTarget = VelbebexIoC.Default.Resolve<ViewportRequestRegister>("RequestRegisterKey");
   private static readonly DockRequestRegister TouchTileLaunchTarget = VelbebexIoC.Default.Resolve<DockRequestRegister>("RequestRegisterKey");

   private MainViewportGridViewModel _viewModel;
   private ViewportGridViewModel _utilityGridViewModel;
   private ViewportGridView _utilityGridView;
   /// <summary>
   /// One entry per floating window; the main grid is held in the two fields above, never in this
   /// list.
   /// </summary>
   private readonly List<ViewportGridEntry> _utilityGridWindows = [];

   public MainViewportGridView()
   {
      DataContextChanged += OnDataContextChanged;
   }

   /// <summary>
   /// Unhooking before the swap keeps a replaced view model from still driving this view's windows.
   /// </summary>
   private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
   {
      //clear out event handler from the previous view model
      UnregisterUtilityGridEvent();

      _viewModel = e.NewValue as MainViewportGridViewModel;

      RegisterUtilityGridEvent();
   }

   private void RegisterUtilityGridEvent()
   {
      if (_viewModel == null)
      {
         return;
      }
      _viewModel.ViewportGrids.CollectionChanged += OnUtilityGridChange;
      // The grids the view model already holds (the main window's, made with it) are shown too.
      foreach (var viewportGridViewModel in _viewModel.ViewportGrids.ToList())
      {
         AddGrid(viewportGridViewModel);
      }
   }

   private void UnregisterUtilityGridEvent()
   {
      if (_viewModel == null)
      {
         return;
      }
      _viewModel.ViewportGrids.CollectionChanged -= OnUtilityGridChange;
   }

   private void OnUtilityGridChange(object sender, NotifyCollectionChangedEventArgs e)
   {
      switch (e.Action)
      {
         case NotifyCollectionChangedAction.Add:
         {
            // Several grids in one Add each go through AddGrid in order, so only the first can
            // become the main grid, and only if none is set.
            foreach (var viewportGridViewModel in e.NewItems!.OfType<ViewportGridViewModel>())
            {
               AddGrid(viewportGridViewModel);
            }
            return;
         }
         // Reset is handled like Remove; when Reset carries no OldItems, every shown grid is
         // removed.
         case NotifyCollectionChangedAction.Remove:
         case NotifyCollectionChangedAction.Reset:
         {
            // The fallback list is copied with ToList because RemoveGrid removes entries from
            // _utilityGridWindows during the loop; the appended main view model may be null, which
            // RemoveGrid ignores.
            foreach (var viewportGridViewModel in e.OldItems?.OfType<ViewportGridViewModel>()
                     ?? _utilityGridWindows.Select(x => x.ViewModel).Append(_utilityGridViewModel).ToList())
            {
               RemoveGrid(viewportGridViewModel);
            }
            return;
         }
      }
   }

   private void AddGrid(ViewportGridViewModel viewModel)
   {
      if (viewModel == null)
      {
         return;
      }

      double top;
      double left;
      double height;
      double width;
      // With no main grid yet, the new grid fills this control instead of opening a window.
      if (_utilityGridViewModel == null)
      {
         // set it to the __main window__
         SetGrid(viewModel);
         return;
      }

      var window = Window.GetWindow(this);
      // No parent (design time)
      if (window == null)
      {
         top = 100;
         left = 100;
         height = ActualHeight + 100;
         width = ActualWidth + 100;
      }
      else
      {
         // Example: a host at Left 80, Top 50, sized 1000 by 600, gives a new window at the same
         // corner, sized 1100 by 660.
         top = window.Top;
         left = window.Left;
         width = window.Width * 1.1;
         height = window.Height * 1.1;
      }

      if (TouchUtilLaunchTarget.Request != null)
      {
         var request = TouchUtilLaunchTarget.Request;
         var location = request.GrabPosition;
         var point = request.DropPosition;
         // The corner is the grab point minus the drop offset, and the size is the dragged body
         // plus 10, with the caption bar added to the height. Grab (400, 300), drop (20, 10), a
         // 500 by 200 body and a 23 caption give left 380, top 290, 510 by 233.
         top = location.Y - point.Y;
         height = TouchUtilLaunchTarget.Request.MemberBody.ActualHeight + SystemParameters.WindowCaptionHeight + 10;
         width = TouchUtilLaunchTarget.Request.MemberBody.ActualWidth + 10;
         left = location.X - point.X;
      }
      // Checked after the viewport request, so when both are pending this one decides the
      // placement.
      if (TouchTileLaunchTarget.Request != null)
      {
         var request = TouchTileLaunchTarget.Request;
         var location = request.GrabPosition;
         var point = request.DropPosition;
         left = location.X - point.X;
         top = location.Y - point.Y;
         width = TouchTileLaunchTarget.Request.MemberBody.ActualWidth + 10;
         height = TouchTileLaunchTarget.Request.MemberBody.ActualHeight + SystemParameters.WindowCaptionHeight + 10;
      }

      var viewportGridView = new ViewportGridView
      {
         DataContext = viewModel
      };
      var viewportGridWindow = new ViewportGridWindow(true)
      {
         WindowContent = viewportGridView,
         MinHeight = 100,
         MinWidth = 200,
         Width = width,
         Height = height,
         Left = left,
         Top = top,
         WindowStartupLocation = WindowStartupLocation.Manual
      };
      viewportGridWindow.Closing += OnUtilityGridWindowClosing;
      viewportGridWindow.Show(); // This line is required so that ViewportGridView gets the viewportcount rendered.

      var utilityGrid = new ViewportGridEntry(viewModel, viewportGridView, viewportGridWindow);
      _utilityGridWindows.Add(utilityGrid);
   }

   private void OnUtilityGridWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
   {
      if (sender is ViewportGridWindow viewportGridWindow)
      {
         // Cancelling keeps the window open until the view model acts; RemoveGrid closes it later.
         e.Cancel = true;

         // Close utility window
         var utilityGrid = _utilityGridWindows?.FirstOrDefault(x => x.Window.Equals(viewportGridWindow));

         // If this is not found it has probably already been closed by code
         if (utilityGrid == null)
         {
            return;
         }

         utilityGrid.ViewModel.CloseGrid.Execute(null);
      }
   }

   private void SetGrid(ViewportGridViewModel viewModel)
   {
      // Only one main grid is held; a second call while one is shown does nothing.
      if (_utilityGridView != null)
      {
         return;
      }

      _utilityGridViewModel = viewModel;

      _utilityGridView = new ViewportGridView
      {
         DataContext = viewModel
      };
      AddChild(_utilityGridView);
   }

   private void RemoveGrid(ViewportGridViewModel viewModel)
   {
      if (viewModel == null)
      {
         return;
      }

      // If we remove the main grid window, remove it from the tile
      if (viewModel.Equals(_utilityGridViewModel))
      {
         // Clearing Content and both fields lets the next added grid become the main one again.
         Content = null;
         _utilityGridView = null;
         _utilityGridViewModel = null;
         return;
      }

      // Find the utility window we need to close
      var utilityGrid = _utilityGridWindows.FirstOrDefault(x => Equals(viewModel, x.ViewModel));

      if (utilityGrid == null)
      {
         return;
      }

      utilityGrid.Window.Closing -= OnUtilityGridWindowClosing;

      _utilityGridWindows.Remove(utilityGrid);

      // Need to put this after removing the event or this will fire off the closing event
      utilityGrid.Window.Close();
   }
}
