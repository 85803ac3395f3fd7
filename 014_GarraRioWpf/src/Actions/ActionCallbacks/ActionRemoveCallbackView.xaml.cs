/*
 * The code-behind for a view that only loads its XAML-defined content and adds no logic of its
 * own.
 */
namespace GarraRio.Wpf.Actions.ActionCallbacks
{
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ActionRemoveCallbackView.xaml
	/// </summary>
	internal sealed partial class ActionRemoveCallbackView : 
		#region Base Types
		UserControl
		#endregion
		#region Interfaces
		#endregion
	{
		#region Explicitly Implemented Members
		#endregion

		#region Static Properties
		#endregion
		#region Static Fields
		#endregion

		#region Static Methods
		#endregion

		#region Properties
		#endregion
		#region Fields
		#endregion

		#region Constructors
		public ActionRemoveCallbackView()
		{
			// Without this call the control shows none of the content its XAML declares.
			this.InitializeComponent();
		}
		#endregion

		#region Implemented Interfaces
		#endregion

		#region Methods
		#endregion
	}
}
