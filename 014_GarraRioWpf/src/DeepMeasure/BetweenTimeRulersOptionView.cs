/*
 * Code-behind for a view whose layout is defined in XAML; constructing it loads that markup, and
 * it adds no behavior of its own.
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
	/// Interaction logic for BetweenTimeRulersOptionView.xaml
	/// </summary>
	internal sealed partial class BetweenTimeRulersOptionView : UserControl, IComponentConnector
	{
		public BetweenTimeRulersOptionView()
		{
			// Loads the markup, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
