/*
 * Immutable record tying a grid view model to the view and window that show it, so either can be
 * looked up from the other.
 */
using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Viewports.Grid;

namespace ConverterSupport;

internal sealed class ViewportGridEntry
{
   public ViewportGridEntry(ViewportGridViewModel viewModel, ViewportGridView view, ViewportGridWindow window)
   {
      ViewModel = viewModel;
      View = view;
      Window = window;
   }

   public ViewportGridViewModel ViewModel { get; }

   public ViewportGridView View { get; }

   public ViewportGridWindow Window { get; }
}
