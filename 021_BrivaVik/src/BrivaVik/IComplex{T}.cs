#region Using Directives
using System;
#endregion Using Directives

namespace BrivaVik
{

	/// <summary> Describes an Object that contains a real and an imaginary part and supports standard math methods. </summary>
	public interface IComplex<T> : IComplex
	{
		/// <summary> The real part of the Complex. </summary>
		new T Re { get; set; }

		/// <summary> The imaginary part of the Complex. </summary>
		new T Im { get; set; }

		/// <summary> Return the modulus. </summary>
		T GetModulus();

		/// <summary> Return the square of the modulus. </summary>
		T GetModulusSquared();

		/// <summary> Return the argument or phase. </summary>
		T GetArgument();
	}

}
