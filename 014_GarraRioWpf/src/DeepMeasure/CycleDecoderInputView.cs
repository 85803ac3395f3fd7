/*
 * Code-behind for a XAML-defined input view; the constructor only loads the markup, and all layout
 * and bindings live there.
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
	/// Interaction logic for CycleDecoderInputView.xaml
	/// </summary>
	internal sealed partial class CycleDecoderInputView : UserControl, IComponentConnector
	{
		public CycleDecoderInputView()
		{
			// Loads the markup; elements named in it are reachable only after this returns.
			InitializeComponent();
		}
	}
}
