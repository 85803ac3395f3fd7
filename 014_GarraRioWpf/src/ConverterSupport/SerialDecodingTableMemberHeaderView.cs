/*
 * Swaps a serial decoding table's body for a static bitmap snapshot while a mouse press lasts,
 * then rebuilds a live table view on release. Mouse-down saves the table view model from the
 * header view model's body before rendering, and mouse-up uses that saved reference, so the two
 * handlers work as a pair. The base handlers run after each swap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

internal sealed class SerialDecodingTableMemberHeaderView(SerialDecodingTableMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, null, true)
{
   private readonly SerialDecodingTableMemberHeaderViewModel _serialDecodingTableMemberHeaderViewModel = viewModel;
   /// <summary>
   /// Set on mouse-down and cleared on mouse-up, so it is non-null only between a press and its
   /// release.
   /// </summary>
   private SerialDecodingTableViewModel _serialDecodingTableViewModel;

   protected override void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
   {
      _serialDecodingTableViewModel = _serialDecodingTableMemberHeaderViewModel.Body.MemberContent as SerialDecodingTableViewModel;

      // RenderSize is cast to int, so fractional sizes are truncated; a zero size takes no
      // snapshot and leaves the live table in place.
      var size = MemberBody.RenderSize;
      if ((int)size.Width > 0 && (int)size.Height > 0)
      {
         // At 96 DPI one bitmap pixel equals one device-independent unit, so the image matches the
         // body's layout size.
         var renderTargetBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96.0, 96.0, PixelFormats.Default);
         renderTargetBitmap.Render(MemberBody);

         var image = new Image
         {
            Source = renderTargetBitmap
         };
         MemberBody.ContentControl.Content = image;
      }

      base.OnPreviewMouseDown(sender, e);
   }

   protected override void OnMouseUp(object sender, MouseButtonEventArgs e)
   {
      if (_serialDecodingTableViewModel != null)
      {
         // A new view is built here, bound to the saved view model, instead of restoring the one
         // the snapshot replaced.
         MemberBody.ContentControl.Content = new GarraRio.Wpf.SerialDecoding.Table.SerialDecodingTableView { DataContext = _serialDecodingTableViewModel };
         _serialDecodingTableViewModel = null;
      }
      base.OnMouseUp(sender, e);
   }
}
