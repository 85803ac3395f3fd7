namespace BrivaVik
{
	/// <summary> The read only list </summary>
	/// <typeparam name="T"></typeparam>
	public interface IReadonlyList<T> : IReadonlyCollection<T>
	{
		/// <summary>
		/// Read-only indexer; the list offers no way to set elements.
		/// </summary>
		T this[int index] { get; }
		int IndexOf( T item );
	}
}
