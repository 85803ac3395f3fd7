using System.Collections.Generic;

namespace BrivaVik
{
	/// <summary> A list that its owner fills and hands out as <see cref="IReadonlyList{T}"/>. </summary>
	public class ReadonlyList<T> : List<T>, IReadonlyList<T>
	{
	}
}
