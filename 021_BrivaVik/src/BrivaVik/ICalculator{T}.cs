namespace BrivaVik
{

	/// <summary> Declares methods that every calculator that works with a certain type must implement. </summary>
	/// <typeparam name="T"> The type the calculator calculates with. </typeparam>
	public interface ICalculator<T>
	{
		/// <summary>
		/// Typed version of the calculator operations, avoiding boxing and casts of object
		/// operands.
		/// </summary>
		T Add( T n0, T n1 );
		T Subtract( T n0, T n1 );
		T Multiply( T n0, T n1 );
		T Divide( T n0, T n1 );
	}

}
