/*
 * Hides every child of a wrap panel when the width offered during measure drops below the first
 * child's remembered outer width, and makes them all visible again once the width rises above it.
 * Measuring is where the width is recorded and visibility is switched.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConverterSupport
{
    /// <summary>
    /// A wrap panel that collapses all of its elements when the available width is less than the width
    /// of the first element, and shows them again once enough width is available.
    /// </summary>
    internal sealed class OverflowWrapPanel : WrapPanel
    {
        /// <summary>
        /// The width is kept across passes because a collapsed child reports an ActualWidth of 0.
        /// It stays 0 until the first child has been laid out, so nothing collapses before that.
        /// </summary>
        private double _firstElementWidth;

        private void SetChildrenVisibility(Visibility visibility)
        {
            foreach (UIElement child in Children)
            {
                child.Visibility = visibility;
            }
        }

        private Size GetConstrainedSize(Size availableSize, Size elementSize)
        {
            Size size = new Size(0d, 0d);
            if (double.IsPositiveInfinity(availableSize.Width))
            {
                size.Width = elementSize.Width;
            }
            else
            {
                size.Width = availableSize.Width;
            }

            if (double.IsPositiveInfinity(availableSize.Height))
            {
                size.Height = elementSize.Height;
            }
            else
            {
                size.Height = availableSize.Height;
            }

            return size;
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Children.Count > 0)
            {
                FrameworkElement firstElement = Children[0] as FrameworkElement;
                if (firstElement == null)
                {
                    return base.MeasureOverride(availableSize);
                }

                if (firstElement.ActualWidth > 0)
                {
                    _firstElementWidth = firstElement.ActualWidth + firstElement.Margin.Left + firstElement.Margin.Right;
                }

                // Checking the first child's visibility stops the collapse from repeating. While
                // the width stays short, later passes fall through to the base measure.
                if (availableSize.Width < _firstElementWidth && firstElement.Visibility != Visibility.Collapsed)
                {
                    SetChildrenVisibility(Visibility.Collapsed);
                    firstElement.Measure(availableSize);
                    // Each infinite dimension is replaced by the first child's desired size, and
                    // each finite one is claimed in full.
                    return GetConstrainedSize(availableSize, firstElement.DesiredSize);
                }

                // A width exactly equal to the threshold leaves visibility unchanged. Any wider
                // width forces every child Visible.
                if (availableSize.Width > _firstElementWidth)
                {
                    SetChildrenVisibility(Visibility.Visible);
                }
            }

            return base.MeasureOverride(availableSize);
        }
    }
}
