/*
 * Code-behind for a button whose visual part is built by InitializeComponent. The OnClick handler
 * passes the URI string to the operating system shell, and an AutomationId property is exposed for
 * binding.
 */
using System.Diagnostics;
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// A custom button that opens its URI when clicked.
	/// </summary>
	internal sealed partial class VelbebexHyperlinkButton
	{
		public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VelbebexHyperlinkButton>(c => c.AutomationId), typeof(string), typeof(VelbebexHyperlinkButton));

		public string AutomationId
		{
			get => (string)GetValue(AutomationIdProperty);
			set => SetValue(AutomationIdProperty, value);
		}

		public static readonly DependencyProperty URIProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<VelbebexHyperlinkButton>(c => c.URI), typeof(string), typeof(VelbebexHyperlinkButton));

		public string URI
		{
			get => (string)GetValue(URIProperty);
			set => SetValue(URIProperty, value);
		}

		public VelbebexHyperlinkButton()
		{
			InitializeComponent();
		}

		private void OnClick(object sender, RoutedEventArgs e)
		{
			// UseShellExecute = true makes Process.Start open the string through the shell, so a
			// web address goes to its registered handler instead of being run as a program path.
			Process.Start(new ProcessStartInfo(URI) { UseShellExecute = true });
			// Marking the event as handled stops the routed event from bubbling on to parent
			// elements.
			e.Handled = true;
		}
	}
}
