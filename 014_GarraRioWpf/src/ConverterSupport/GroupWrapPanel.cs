/*
 * Arranges children in wrapped lines along Orientation, giving every child the same slot:
 * ItemWidth/ItemHeight where set, otherwise the largest desired width/height among all children.
 * ArrangeOverride walks the children and adds up slot extents. When the next slot would overflow,
 * it hands the finished line to ArrangeLine, which places those children one after another. Each
 * line is as thick as its thickest slot. LineExtent maps width and height onto along-line (Major)
 * and across-line (Minor) values, so one code path serves both orientations.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConverterSupport
{
	internal sealed class GroupWrapPanel : WrapPanel
	{
		private struct LineExtent
		{
			internal double Major;

			internal double Minor;

			private readonly Orientation orientation;

			internal LineExtent(Orientation orientation, double width, double height)
			{
				// A struct constructor must assign every field before its property setters can
				// run, so both extents are zeroed first.
				Minor = (Major = 0.0);
				this.orientation = orientation;
				Width = width;
				Height = height;
			}

			internal LineExtent(Orientation orientation)
			{
				Major = (Minor = 0.0);
				this.orientation = orientation;
			}

			private double Width
			{
				set
				{
					if (orientation == Orientation.Horizontal)
					{
						Major = value;
						return;
					}
					Minor = value;
				}
			}

			private double Height
			{
				set
				{
					if (orientation == Orientation.Horizontal)
					{
						Minor = value;
						return;
					}
					Major = value;
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			int firstInLine = 0;
			double itemWidth = ItemWidth;
			double itemHeight = ItemHeight;
			double accumulatedMinor = 0.0;
			double itemMajor = ((Orientation == Orientation.Horizontal) ? itemWidth : itemHeight);
			// A NaN (the default) or negative ItemWidth or ItemHeight counts as unset, so
			// the largest child size is used instead.
			bool itemWidthSet = !double.IsNaN(itemWidth) && !FloatingPointComparer.IsNegative(itemWidth);
			bool itemHeightSet = !double.IsNaN(itemHeight) && !FloatingPointComparer.IsNegative(itemHeight);
			LineExtent currentLine = new LineExtent(Orientation);
			LineExtent finalExtent = new LineExtent(Orientation, finalSize.Width, finalSize.Height);
			bool useItemMajor = ((Orientation == Orientation.Horizontal) ? itemWidthSet : itemHeightSet);
			UIElementCollection internalChildren = InternalChildren;
			int count = internalChildren.Count;
			// DesiredSize is only meaningful after the measure pass, which WPF always runs before
			// arrange.
			Size maxSize = GetMaxChildSize();
			for (int i = 0; i < count; i++)
			{
				if (internalChildren[i] != null)
				{
					LineExtent itemExtent = new LineExtent(Orientation, itemWidthSet ? itemWidth : maxSize.Width, itemHeightSet ? itemHeight : maxSize.Height);
					// For example, horizontal with width 100 and 30-wide slots: items 0–2 sum to
					// 90, and item 3 would reach 120. So items 0..3 are arranged as one line and
					// item 3 starts the next.
					if (FloatingPointComparer.IsGreaterThanApproximately(currentLine.Major + itemExtent.Major, finalExtent.Major))
					{
						ArrangeLine(accumulatedMinor, currentLine.Minor, firstInLine, i, useItemMajor, itemMajor, maxSize);
						// Lines stack across the minor axis, so the next line begins after this
						// line's thickness.
						accumulatedMinor += currentLine.Minor;
						currentLine = itemExtent;
						// A slot longer than the whole available extent gets a line to itself, and
						// the line state resets to empty.
						if (FloatingPointComparer.IsGreaterThanApproximately(itemExtent.Major, finalExtent.Major))
						{
							ArrangeLine(accumulatedMinor, itemExtent.Minor, i, ++i, useItemMajor, itemMajor, maxSize);
							accumulatedMinor += itemExtent.Minor;
							currentLine = new LineExtent(Orientation);
						}
						firstInLine = i;
					}
					else
					{
						currentLine.Major += itemExtent.Major;
						currentLine.Minor = global::System.Math.Max(itemExtent.Minor, currentLine.Minor);
					}
				}
			}
			// Flushes the last, unfinished line; with no children both sides are 0 and nothing is
			// arranged.
			if (firstInLine < internalChildren.Count)
			{
				ArrangeLine(accumulatedMinor, currentLine.Minor, firstInLine, internalChildren.Count, useItemMajor, itemMajor, maxSize);
			}
			return finalSize;
		}

		private Size GetMaxChildSize()
		{
			double maxWidth = 0.0;
			double maxHeight = 0.0;
			UIElementCollection internalChildren = InternalChildren;
			int count = internalChildren.Count;
			for (int i = 0; i < count; i++)
			{
				Size desiredSize = internalChildren[i].DesiredSize;
				maxHeight = global::System.Math.Max(maxHeight, desiredSize.Height);
				maxWidth = global::System.Math.Max(maxWidth, desiredSize.Width);
			}
			return new Size(maxWidth, maxHeight);
		}

		private void ArrangeLine(double minorOffset, double lineMinor, int start, int end, bool useItemMajor, double itemMajor, Size maxSize)
		{
			double majorOffset = 0.0;
			bool isHorizontal = Orientation == Orientation.Horizontal;
			UIElementCollection internalChildren = InternalChildren;
			for (int i = start; i < end; i++)
			{
				UIElement uIElement = internalChildren[i];
				if (uIElement != null)
				{
					LineExtent childExtent = new LineExtent(Orientation, maxSize.Width, maxSize.Height);
					// The slot length uses the set item size or the largest child's size, never
					// the child's own size, so slots line up across lines.
					double slotMajor = (useItemMajor ? itemMajor : childExtent.Major);
					Rect rect;
					if (isHorizontal)
					{
						rect = new Rect(majorOffset, minorOffset, slotMajor, lineMinor);
					}
					else
					{
						rect = new Rect(minorOffset, majorOffset, lineMinor, slotMajor);
					}
					uIElement.Arrange(rect);
					majorOffset += slotMajor;
				}
			}
		}
	}
}
