namespace BrivaVik.Controls
{
	/// <summary> The method used to draw the signal if the signal has more data points than the pixels on the x-axis </summary>
	public enum DrawTypes
	{
		/// <summary> draw the average of the min and max of the values in the pixels range </summary>
		average,
		/// <summary> draw the minmax values, draw the min and max of the values in the pixels range </summary>
		minmax,
	}
}
