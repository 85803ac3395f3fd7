using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BrivaVik.Ranges;

namespace BrivaVik.Controls
{
   /// <summary>
   /// Paint event arguments for painting in the signal domain.
   /// </summary>
   public class MouseModeUserPaintEventArgs : PaintEventArgs
   {
      /// <summary>
      /// These values are fixed when the event arguments are built and never change afterwards.
      /// </summary>
      private Point mouseDownScreen, mouseMoveScreen;
      private PointD mouseDownSignal, mouseMoveSignal;

      /// <summary>
      /// Screen location of mouse left button down
      /// </summary>
      public Point MouseDownScreen { get { return mouseDownScreen;}}
      /// <summary>
      /// Screen location of mouse move while left button is down
      /// </summary>
      public Point MouseMoveScreen { get { return mouseMoveScreen; } }
      /// <summary>
      /// Signal location of mouse left button down
      /// </summary>
      public PointD MouseDownSignal { get { return mouseDownSignal; } }
      /// <summary>
      /// Signal location of mouse move while left button is down
      /// </summary>
      public PointD MouseMoveSignal { get { return mouseMoveSignal; } }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="graphics"></param>
      /// <param name="clipRect"></param>
      /// <param name="mouseDownScreen">left button down at this location</param>
      /// <param name="mouseMoveScreen">mouse move while button is down at this location</param>
      /// <param name="mouseDownSignal">signal locaton of left button down</param>
      /// <param name="mouseMoveSignal">signal locaation of mouse move while button is down</param>
      public MouseModeUserPaintEventArgs(Graphics graphics,
         Rectangle clipRect, Point mouseDownScreen, Point mouseMoveScreen,
         PointD mouseDownSignal, PointD mouseMoveSignal)
         : base(graphics, clipRect)
      {
         this.mouseDownScreen = mouseDownScreen;
         this.mouseMoveScreen = mouseMoveScreen;
         this.mouseDownSignal = mouseDownSignal;
         this.mouseMoveSignal = mouseMoveSignal;
      }
   }
}
