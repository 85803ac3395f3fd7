/*
 * Extends UniformGrid so that Columns or Rows left at 0 are derived from the number of visible
 * children, and arranges those children down each column before moving right. Measuring resolves
 * the grid dimensions into private fields, and arranging reuses them, so a measure pass must come
 * before every arrange pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// UniformGridWithOrientation
    /// </summary>
    internal sealed class UniformGridWithOrientation : UniformGrid
    {
        /// <summary>
        /// These are the effective grid dimensions that ArrangeOverride reuses. They end up at
        /// least 1 because the visible count is clamped to 1 before any zero dimension is derived.
        /// </summary>
        private int _columns;
        private int _rows;

        /// <summary>
        /// The orientation property
        /// </summary>
        public static DependencyProperty OrientationProperty;

        /// <summary>
        /// Measures the child elements.
        /// </summary>
        /// <param name="availableSize">Size of the available.</param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            UpdateComputedValues();

            double maxWidth = 0d;
            double maxHeight = 0d;
            // Each child gets one cell of the available area. For example, 300x90 split into 3
            // columns and 3 rows gives 100x30.
            Size childSize = new Size(availableSize.Width / _columns, availableSize.Height / _rows);

            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childSize);
                Size desiredSize = child.DesiredSize;
                if (maxWidth < desiredSize.Width)
                {
                    maxWidth = desiredSize.Width;
                }

                if (maxHeight < desiredSize.Height)
                {
                    maxHeight = desiredSize.Height;
                }
            }

            // The largest child's width and height are repeated across every column and row, so
            // all cells are the same size.
            return new Size(maxWidth * _columns, maxHeight * _rows);
        }

        private void UpdateComputedValues()
        {
            _columns = Columns;
            _rows = Rows;

            // When Columns is 0, this resets any FirstColumn to 0 before the column count is
            // derived.
            if (FirstColumn >= _columns)
            {
                FirstColumn = 0;
            }

            if (FirstColumn > 0)
            {
                throw new NotImplementedException(@"FirstColumn");
            }

            if ((_rows != 0) && (_columns != 0))
            {
                return;
            }

            List<UIElement> children = InternalChildren.OfType<UIElement>().ToList();
            // Collapsed children take no cell.
            int count = Math.Max(children.Count(child => child.Visibility != Visibility.Collapsed), 1);

            if (_rows == 0)
            {
                if (_columns > 0)
                {
                    // This is ceiling division: 5 children in 2 columns give (5 + 1) / 2 = 3 rows.
                    _rows = (count + FirstColumn + (_columns - 1)) / _columns;
                    return;
                }

                // When neither dimension is set, the grid is square. Five children give sqrt 2.23,
                // which truncates to 2 and then rises to 3 because 4 < 5, so the grid is 3x3.
                _rows = (int)Math.Sqrt(count);

                if (_rows * _rows < count)
                {
                    _rows++;
                }

                _columns = _rows;
                return;
            }

            if (_columns == 0)
            {
                // This is ceiling division again: 5 children in 2 rows give 3 columns.
                _columns = (count + (_rows - 1)) / _rows;
            }
        }

        /// <summary>
        /// Positions the child elements, filling each column from top to bottom before moving to the next column.
        /// </summary>
        /// <param name="finalSize">The final area available to the panel.</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect childBounds = new Rect(0d, 0d, finalSize.Width / _columns, finalSize.Height / _rows);
            double rowHeight = childBounds.Height;
            // The half-unit tolerance absorbs rounding. With a height of 90 and 3 rows, the third
            // child moves Y to 90, which passes 89.5 and starts the next column.
            double bottomLimit = finalSize.Height - 0.5;

            childBounds.X += childBounds.Width * FirstColumn;

            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(childBounds);
                // Collapsed children are still arranged in the current cell but do not advance the
                // position.
                if (child.Visibility != Visibility.Collapsed)
                {
                    childBounds.Y += rowHeight;
                    if (childBounds.Y >= bottomLimit)
                    {
                        childBounds.X += childBounds.Width;
                        childBounds.Y = 0d;
                    }
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the buttons should be displayed vertically or horizontally.
        /// </summary>
        /// <value>The orientation.</value>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UniformGridWithOrientation"/> class.
        /// </summary>
        public UniformGridWithOrientation()
        {
        }

        static UniformGridWithOrientation()
        {
            OrientationProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UniformGridWithOrientation>(i => i.Orientation), typeof(Orientation), typeof(UniformGridWithOrientation));
        }
    }
}
