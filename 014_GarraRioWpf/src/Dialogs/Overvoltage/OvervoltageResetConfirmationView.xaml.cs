#pragma warning disable CS1591
#pragma warning disable IDE0060
#pragma warning disable RCS1046
#pragma warning disable RCS1047

using System;

namespace GarraRio.Wpf.Dialogs.Overvoltage {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Forms;
	using System.Windows.Media.Effects;

	/// <summary>
	/// OvervoltageResetConfirmationView
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
	internal sealed class OvervoltageResetConfirmationView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
		
		private bool _contentLoaded;

		public OvervoltageResetConfirmationView() => this.InitializeComponent();

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent() {
			if (this._contentLoaded) {
				return;
			}
			this._contentLoaded = true;
			var uri = new System.Uri(ConverterSupport.StringVault.GetString(51299), System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, uri);
		}
		
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.11.0")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
			this._contentLoaded = true;
		}
	}
}
