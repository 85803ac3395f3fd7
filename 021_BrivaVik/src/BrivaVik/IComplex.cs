#region Using Directives
using System;
#endregion Using Directives

namespace BrivaVik
{

	/// <summary> Describes an Object that contains a real and an imaginary part. </summary>
	public interface IComplex : IComparable, ICloneable
	{
		/// <summary> The real part of the Complex. </summary>
		object Re { get; set; }

		/// <summary> The imaginary part of the Complex. </summary>
		object Im { get; set; }
	}

}
