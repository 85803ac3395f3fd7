namespace BrivaVik.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Read-only view over the owning SignalView's yAxis list; every member reads or changes that
  /// list directly, so nothing is cached here. Only RemoveAt, Clear and the typed Add overloads
  /// change it; the IList mutators throw NotSupportedException.
  /// </summary>
  public sealed class YAxisCollection : IList<SignalViewAxis>
  {
    private SignalView signalView;

    /// <summary>
    /// Internal so only the owning view creates its collection; a null view is rejected here so
    /// later members never check it.
    /// </summary>
    internal YAxisCollection(SignalView signalView)
    {
      if (signalView == null)
      {
        throw new ArgumentNullException("signalView");
      }
      this.signalView = signalView;
    }


    /// <summary>
    /// Adds a visible axis at the specified position.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="color">The color.</param>
		public void Add(LeftRightAlignment position, Color color)
		{
			Add(true, position, color);
		}

		/// <summary>
		/// Adds the specified position.
		/// </summary>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="position">The position.</param>
		/// <param name="color">The color.</param>
		public void Add(bool visible, LeftRightAlignment position, Color color)
    {
      ContentAlignment textAlign = ContentAlignment.MiddleCenter;
      // Right-hand axes get right-aligned labels; all others are centred.
      if (position == LeftRightAlignment.Right)
        textAlign = ContentAlignment.MiddleRight;
      Add(visible, position, System.Drawing.SystemFonts.DefaultFont, color, textAlign);
    }

    /// <summary>
    /// Adds the specified position.
    /// </summary>
    /// <param name="visible">if set to <c>true</c> [visible].</param>
    /// <param name="position">The position.</param>
    /// <param name="font">The font.</param>
    /// <param name="color">The color.</param>
    /// <param name="textAlign">The text align.</param>
    public void Add(bool visible, LeftRightAlignment position, Font font, Color color, ContentAlignment textAlign)
    {
      Axis axis = new Axis(signalView);
      axis.Orientation = Axis.AxisOrientation.Vertical;
      axis.Visible = visible;
      axis.Font = font;
      axis.ForeColor = color;
      axis.TextAlign = textAlign;
      // Visibility changes re-run the view's layout and value changes update the horizontal grid
      // lines, so an axis added without these handlers would not move the layout or grid.
      axis.VisibleChange += new EventHandler(this.signalView.onLayoutChanged);
      axis.ValuesChanged += new EventHandler(this.signalView.onGridYValuesChanged);
      this.signalView.yAxis.Add(new SignalViewAxis(this.signalView, true, axis, position, AxisMouseModes.DragRange));
      // Runs after the axis is in yAxis so the new axis takes space in the next layout pass.
      axis.Parent.InvalidateLayout();
    }

    /// <summary>
    /// Same steps as the overload above, plus automatic unit prefixes; keep the two in step when
    /// one changes.
    /// </summary>
    public void Add(bool visible, LeftRightAlignment position, Font font, Color color, ContentAlignment textAlign, bool autoPrefix)
    {
      Axis axis = new Axis(signalView);
      axis.Orientation = Axis.AxisOrientation.Vertical;
      axis.Visible = visible;
      axis.Font = font;
      axis.ForeColor = color;
      axis.TextAlign = textAlign;
      axis.VisibleChange += new EventHandler(this.signalView.onLayoutChanged);
      axis.ValuesChanged += new EventHandler(this.signalView.onGridYValuesChanged);
			axis.UsePrefix = autoPrefix;
			this.signalView.yAxis.Add(new SignalViewAxis(this.signalView, true, axis, position, AxisMouseModes.DragRange));
			axis.Parent.InvalidateLayout();
		}

		#region IList<SignalViewAxis> Members

		/// <summary>
		/// Returns the index of the specified item, or -1 if the item was not found.
		/// </summary>
		public int IndexOf(SignalViewAxis item)
		{
			// An axis owned by another view reports -1 even if an equal item happens to be in this
			// list.
			if (!object.ReferenceEquals(item.signalView, signalView))
				return -1;

			return signalView.yAxis.IndexOf(item);
		}

		/// <summary>
		/// Not supported
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
    public void Insert(int index, SignalViewAxis item)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Removes the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public void RemoveAt(int index)
    {
      // An out-of-range index throws here, before any channel is detached.
      SignalViewAxis axis = signalView.yAxis[index];

      // detach all channels from this axis
      ISignalViewChannel[] channels = axis.Channels;
      // Channels are cleared first so none is left pointing at an axis that is no longer in the
      // view.
      for (int chIx = 0; chIx < channels.Length; chIx++)
      {
        ((SignalViewChannel)channels[chIx]).AxisY = null;
      }

		// The axis control is taken out of the view's controls as well as out of yAxis, otherwise
		// it would still be drawn.
		signalView.simpleControls.Remove(axis.axis);
      signalView.yAxis.Remove(axis);
    }

		/// <summary>
		/// Returns the value of the given axis
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public SignalViewAxis this[int index]
    {
      get
      {
        return signalView.yAxis[index];
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">The item.</param>
    public void Add(SignalViewAxis item)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      // Like RemoveAt, this resets the channels' AxisY.
      foreach (SignalViewAxis axis in signalView.yAxis)
      {
        ISignalViewChannel[] channels = axis.Channels;
        for (int chIx = 0; chIx < channels.Length; chIx++)
        {
          ((SignalViewChannel)channels[chIx]).AxisY = null;
        }
		  signalView.simpleControls.Remove(axis.axis);
      }
      // Cleared after the loop; clearing during the foreach would invalidate the enumerator.
      signalView.yAxis.Clear();
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns></returns>
    public bool Contains(SignalViewAxis item)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="array">The array.</param>
    /// <param name="arrayIndex">Index of the array.</param>
    public void CopyTo(SignalViewAxis[] array, int arrayIndex)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Gets the number of items in this collection
    /// </summary>
    public int Count
    {
      get { return signalView.yAxis.Count; }
    }

    /// <summary>
    /// This collection is readonly
    /// </summary>
    public bool IsReadOnly
    {
      // Reports true although RemoveAt, Clear and the typed Add overloads still change the list.
      get { return true; }
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns></returns>
    public bool Remove(SignalViewAxis item)
    {
      throw new NotSupportedException();
    }

    #endregion

    #region IEnumerable<SignalViewAxis> Members

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns></returns>
    public IEnumerator<SignalViewAxis> GetEnumerator()
    {
      // Enumerates the live list, so removing or adding axes during enumeration throws.
      return signalView.yAxis.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
