namespace CylinderBalance
{
	/// <summary>
	/// Cylinder labels on the bar graph: numbers from 1 or letters from 'A'.
	/// </summary>
	public enum FiringOrderStyles
	{
		Numbers,
		Letters
	}
}
