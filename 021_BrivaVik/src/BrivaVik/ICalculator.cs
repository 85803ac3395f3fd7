namespace BrivaVik
{

	/// <summary> Declares methods that every calculator must implement. </summary>
	public interface ICalculator
	{
		/// <summary>
		/// Operands are untyped, so implementations must handle whatever types they are given.
		/// </summary>
		object Add( object n0, object n1 );
		object Subtract( object n0, object n1 );
		object Multiply( object n0, object n1 );
		object Divide( object n0, object n1 );
	}

}
