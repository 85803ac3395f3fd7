using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// The popup service without the platform: where a popup goes. The windows are made and shown by a
    /// derived class.
    /// </summary>
    public abstract class PopupServiceBase : IPopupService
    {
        /// <summary>
        /// The view shown for each view model type by <see cref="ShowPopup"/>.
        /// </summary>
        protected IDictionary<Type, object> OpenPopups { get; } = new ConcurrentDictionary<Type, object>();

        /// <inheritdoc />
        public abstract void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = default);

        /// <inheritdoc />
        public abstract IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        /// <inheritdoc />
        public abstract void PopDown(IPopupWindow window);

        /// <summary>
        /// The top-left corner of a popup of <paramref name="popup"/>'s size: at the first of the settings'
        /// positions where it lies wholly on its parent's screen, else at the first position that resolves.
        /// </summary>
        /// <exception cref="PositionNotResolvable">No position has a parent that is shown.</exception>
        protected Point ComputeNewPopupPosition(IPopupSettings settings, IPopupSize popup)
        {
            Rectangle? first = null;
            foreach (var position in settings.Positions ?? Enumerable.Empty<IPopupPosition>())
            {
                var parent = position.ParentControl?.Bounds;
                if (parent == null)
                    continue;

                var placed = Place(position, parent.Value, settings.OffsetFromParent, popup);
                var screen = position.ParentControl.WorkingArea;
                if (screen == null || screen.Value.Contains(placed))
                    return placed.TopLeft;
                first = first ?? placed;
            }

            if (first == null)
                throw new PositionNotResolvable();
            return first.Value.TopLeft;
        }

        /// <summary>
        /// The width of the first parent of the settings that is shown; 0 when none is.
        /// </summary>
        protected double GetParentWidth(IPopupSettings settings)
        {
            var parent = (settings.Positions ?? Enumerable.Empty<IPopupPosition>())
                .Select(position => position.ParentControl?.Bounds)
                .FirstOrDefault(bounds => bounds != null);
            return parent?.Width ?? 0;
        }

        /// <summary>
        /// Puts the popup's point of the position on the parent's point, then moves it the offset away from
        /// the parent's centre.
        /// </summary>
        private static Rectangle Place(IPopupPosition position, Rectangle parent, int extraOffset, IPopupSize popup)
        {
            var aligned = AlignmentPoint(position.Alignment);
            var parentPoint = PointOf(position.ParentRelation, aligned);
            var childPoint = position.ChildRelation == PopupRelation.Outside ? Across(aligned) : PointOf(position.ChildRelation, aligned);
            if (parentPoint == null)
            {
                // The popup's relation names the side of the parent it goes on.
                parentPoint = childPoint ?? aligned;
                childPoint = Across(parentPoint.Value);
            }

            var from = parentPoint.Value;
            var to = childPoint ?? Across(from);
            var offset = position.Offset + extraOffset;
            var x = parent.X + from.X * parent.Width - to.X * popup.Width + Math.Sign(from.X - 0.5) * offset;
            var y = parent.Y + from.Y * parent.Height - to.Y * popup.Height + Math.Sign(from.Y - 0.5) * offset;
            return new Rectangle((int)Math.Round(x), (int)Math.Round(y), popup.Width, popup.Height);
        }

        /// <summary>
        /// The point a relation names, as fractions of a rectangle's width and height; null for
        /// <see cref="PopupRelation.None"/>.
        /// </summary>
        private static (double X, double Y)? PointOf(PopupRelation relation, (double X, double Y) aligned)
        {
            switch (relation)
            {
                case PopupRelation.TopLeft: return (0, 0);
                case PopupRelation.Top: return (0.5, 0);
                case PopupRelation.TopRight: return (1, 0);
                case PopupRelation.Left: return (0, 0.5);
                case PopupRelation.Center: return (0.5, 0.5);
                case PopupRelation.Right: return (1, 0.5);
                case PopupRelation.BottomLeft: return (0, 1);
                case PopupRelation.Bottom: return (0.5, 1);
                case PopupRelation.BottomRight: return (1, 1);
                case PopupRelation.Inner:
                case PopupRelation.Outside: return aligned;
                default: return null;
            }
        }

        private static (double X, double Y) AlignmentPoint(PopupAlignment alignment)
        {
            if (alignment == PopupAlignment.None)
                return (0.5, 1);
            var x = (alignment & PopupAlignment.Left) != 0 ? 0 : (alignment & PopupAlignment.Right) != 0 ? 1 : 0.5;
            var y = (alignment & PopupAlignment.Top) != 0 ? 0 : (alignment & PopupAlignment.Bottom) != 0 ? 1 : 0.5;
            return (x, y);
        }

        /// <summary>
        /// The point across a rectangle from <paramref name="point"/>: top and bottom swap, or else left and
        /// right, so that two rectangles meeting there touch from outside.
        /// </summary>
        private static (double X, double Y) Across((double X, double Y) point)
        {
            return point.Y != 0.5 ? (point.X, 1 - point.Y) : (1 - point.X, point.Y);
        }
    }
}
