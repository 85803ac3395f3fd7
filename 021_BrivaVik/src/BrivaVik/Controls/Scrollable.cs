using System.Windows.Forms;

namespace BrivaVik.Controls
{
   /// <summary>
   /// Summary description for Scrollable.
   /// </summary>
   public class Scrollable : IScrollable
   {
      #region Constructor
      /// <summary>
      /// Scrollable constructor
      /// </summary>
      public Scrollable()
      {
         // A Scrollable always shows the hand cursor, which cannot be changed from outside.
         Cursor = Cursors.Hand;
      }
      #endregion

      #region Implementation of IScrollable interface
      private Cursor cursor;

      /// <summary>
      /// Mouse cursor appearance at the Signal View
      /// </summary>
      public Cursor Cursor
      {
         private set { cursor = value; }
         get { return cursor; }
      }
      #endregion
   }
}
