#region Using Directives
using System;
using System.Drawing;
#endregion Using Directives

namespace BrivaVik
{

	/// <summary> Describes an Object that may be Printed </summary>
	public interface IPrintable
	{
		/// <summary>Method to Print the Object with a Graphics</summary>
		void Print( Graphics g, Rectangle area );

		/// <summary> The Page the Object is printed on. </summary>
		/// <remarks>Give a Value smaller then 1 if it may be printed on all pages </remarks>
		int Page { get; set; }

		/// <summary> The Height of the printed Object in printers resolution </summary>
		int PrintHeight { get; set; }
	}

}
