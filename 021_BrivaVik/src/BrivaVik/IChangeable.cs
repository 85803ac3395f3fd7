using System;

namespace BrivaVik
{

	/// <summary> Describes an object whose content may change. </summary>
	public interface IChangeable
	{
		/// <summary> Occurs when the content of the object changes. </summary>
		event System.EventHandler Changed;
	}

}
