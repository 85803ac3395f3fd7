#region Using Directives
using System.Windows.Forms;

#endregion Using Directives

namespace BrivaVik.Controls
{
	/// <summary> An Interface for all controls that can be lockable (they must support a cursor) </summary>
	/// <remarks> This interface does not specify any events. </remarks>
	public interface IScrollable
	{
		/// <summary> The cursor that is used if the canvas is in cursor mode </summary>
		Cursor Cursor { get; }
	}
}
