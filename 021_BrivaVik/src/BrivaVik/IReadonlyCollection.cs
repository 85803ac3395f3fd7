using System.Collections.Generic;

namespace BrivaVik
{
    /// <summary>
    /// The read only collection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IReadonlyCollection<T> : IEnumerable<T>
	{
		/// <summary>
		/// Read-only subset of ICollection; there are no Add, Remove or Clear members.
		/// </summary>
		int Count { get; }
		bool Contains( T item ); // IList.Contains
		void CopyTo( T[] array, int arrayIndex ); // IList.CopyTo
	}
}
