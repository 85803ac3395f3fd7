/*
 * Code-behind for an option view laid out in XAML; creating it loads that markup, and there is no
 * logic here.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace GarraRio.Wpf.DeepMeasure
{
	/// <summary>
	/// Interaction logic for DeepMeasureEnabledOptionView.xaml
	/// </summary>
	internal sealed partial class DeepMeasureEnabledOptionView : UserControl, IComponentConnector
	{
		/// <summary>
		/// Takes no arguments, so the view can also be created from XAML.
		/// </summary>
		public DeepMeasureEnabledOptionView()
		{
			InitializeComponent();
		}
	}
}
