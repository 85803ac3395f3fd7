/*
 * Implements IList<ISignalViewChannel> as a sealed class bound to the single SignalView it is
 * given when constructed.
 */
using System;
using System.Collections.Generic;

namespace BrivaVik.Controls
{
	/// <summary>
	/// SignalView channels collection implemantation based on standard <see cref="List&lt;ISignalViewChannel&gt;"/>
	/// </summary>
	public sealed class ChannelCollection : IList<ISignalViewChannel>
	{
      #region Constructor

      private SignalView s;
      
      /// <summary>
      /// Internal, so only code in this assembly can create a collection and pick the view it is
      /// bound to.
      /// </summary>
      internal ChannelCollection(SignalView s)
		{
         this.s = s;
		}
		#endregion

      #region IList<ISignalViewChannel> Members

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public int IndexOf(ISignalViewChannel item)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      /// <param name="item"></param>
      public void Insert(int index, ISignalViewChannel item)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      public void RemoveAt(int index)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// </summary>
      /// <param name="index"></param>
      /// <returns></returns>
      public ISignalViewChannel this[int index]
      {
         get
         {
            throw new Exception("BRIVAVIK-TODO");
         }
         set
         {
            throw new Exception("BRIVAVIK-TODO");
         }
      }

      #endregion

      #region ICollection<ISignalViewChannel> Members

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      public void Add(ISignalViewChannel item)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      public void Clear()
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public bool Contains(ISignalViewChannel item)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// </summary>
      /// <param name="array"></param>
      /// <param name="arrayIndex"></param>
      public void CopyTo(ISignalViewChannel[] array, int arrayIndex)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      /// <summary>
      /// Count of channels
      /// </summary>
      public int Count
      {
         get
         {
            throw new Exception("BRIVAVIK-TODO");
         }
      }

      public bool IsReadOnly
      {
         get { throw new Exception("BRIVAVIK-TODO"); }
      }

      /// <summary>
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public bool Remove(ISignalViewChannel item)
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      #endregion

      #region IEnumerable<ISignalViewChannel> Members

      /// <summary>
      /// </summary>
      /// <returns></returns>
      public IEnumerator<ISignalViewChannel> GetEnumerator()
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      #endregion

      #region IEnumerable Members

      /// <summary>
      /// Explicit implementation of non-generic IEnumerable, so it is reached only through an
      /// IEnumerable reference; foreach on the class itself binds to the public generic
      /// GetEnumerator instead.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         throw new Exception("BRIVAVIK-TODO");
      }

      #endregion
   }
}
