using System;
using BrivaVik.Ranges;
using System.Collections.Generic;

namespace BrivaVik.Controls
{
	/// <summary>
	/// Marker collection for SignalView class
	/// </summary>
	public sealed class MarkerCollection : IList<Marker>
	{
		#region Private fields
      /// <summary>
      /// The owner object passed to the constructor; it decides which marker list l refers to.
      /// </summary>
      private object o = null;
      /// <summary>
      /// A reference to the owner's own list, so changes made here change the owner's markers
      /// directly.
      /// </summary>
      private IList<Marker> l = null;
		#endregion

		#region Public methods

		/// <summary>
      /// Create a new area marker and add to the collection
		/// </summary>
		/// <param name="rangeX"></param>
		/// <param name="rangeY"></param>
		public void AddArea(RangeD rangeX, RangeD rangeY)
		{
			// The Area, VerticalBand and HorisontalBand helpers all add through Add, so they share
			// its behavior.
			Add(new Area(rangeX, rangeY));
		}
		
		/// <summary>
      /// Create a new vertical band marker and add to the collection
		/// </summary>
		/// <param name="rangeX"></param>
		public void AddVerticalBand(RangeD rangeX)
		{
			Add(new VerticalBand(rangeX));
		}

		/// <summary>
      /// Create a new horisontal band marker and add to the collection
		/// </summary>
		/// <param name="rangeY"></param>
		public void AddHorisontalBand(RangeD rangeY)
		{
			Add(new HorisontalBand(rangeY));
		}

		#endregion

      #region IList<Marker> Members

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public int IndexOf(Marker item)
      {
         return l.IndexOf(item);
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      /// <param name="item"></param>
      public void Insert(int index, Marker item)
      {
         l.Insert(index, item);
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      public void RemoveAt(int index)
      {
         l.RemoveAt(index);
      }

      /// <summary>
      ///  Number of markers
      /// </summary>
      public int Count
      {
         get
         {
            return l.Count;
         }
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      /// <returns></returns>
      public Marker this[int index]
      {
         get
         {
            return l[index];
         }
         set
         {
            // Setting a marker by index always throws, although IsReadOnly reports false.
            throw new Exception("BRIVAVIK-TODO");
         }
      }

      #endregion

      #region ICollection<Marker> Members

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      public void Add(Marker item)
      {
         l.Add(item);
      }

      /// <summary>
      /// Clear the whole list of markers
      /// </summary>
      public void Clear()
      {
         l.Clear();
      }

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public bool Contains(Marker item)
      {
         return l.Contains(item);
      }

      /// <summary>
      /// </summary>
      /// <param name="array"></param>
      /// <param name="arrayIndex"></param>
      public void CopyTo(Marker[] array, int arrayIndex)
      {
         // CopyTo always throws.
         throw new Exception("BRIVAVIK-TODO");
      }

      public bool IsReadOnly
      {
         get { return false; }
      }

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public bool Remove(Marker item)
      {
         return l.Remove(item);
      }

      #endregion

      #region IEnumerable<Marker> Members

      /// <summary>
      /// </summary>
      /// <returns></returns>
      public IEnumerator<Marker> GetEnumerator()
      {
         return l.GetEnumerator();
      }

      #endregion

      #region IEnumerable Members

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return l.GetEnumerator();
      }

      #endregion

		internal MarkerCollection(object o)
		{
         this.o = o;

         // Only SignalView, SignalViewChannel and SignalViewAxis can own markers; any other owner
         // throws.
         if (o is SignalView)
         {
            // The SignalView list is read under its markerLock; the other owners' lists are read
            // without a lock.
            lock (((SignalView)o).markerLock)
            {
               l = ((SignalView)o).marker;
            }
         }
         else if (o is SignalViewChannel)
         {
            l = ((SignalViewChannel)o).MarkerList;
         }
         else if (o is SignalViewAxis)
         {
            l = ((SignalViewAxis)o).markerList;
         }
         else
         {
            throw new ArgumentException("Unsupported marker owner");
         }
		}
	}
}
