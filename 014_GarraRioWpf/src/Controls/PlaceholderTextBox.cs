/*
 * Subclasses TextBox to carry a placeholder string. Once its template is applied, it looks up an
 * inner TextBox named PART_Text so that FocusAndSelectAll can focus that box and select its text.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// A TextBox-like control that displays some placeholder text when the underling control is empty.
	/// </summary>
	internal sealed class PlaceholderTextBox : TextBox
	{
		public static DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PlaceholderTextBox>(c => c.PlaceholderText), typeof(string), typeof(PlaceholderTextBox), new PropertyMetadata(string.Empty));
		private TextBox _textBox;

		public override void OnApplyTemplate()
		{
			// If Template is null or has no PART_Text, _textBox ends up null.
			_textBox = Template?.FindName("PART_Text", this) as TextBox;
			base.OnApplyTemplate();
		}

		public string PlaceholderText
		{
			get => (string)GetValue(PlaceholderTextProperty);
			set => SetValue(PlaceholderTextProperty, value);
		}
		
		public void FocusAndSelectAll()
		{
			// Does nothing before the template is applied, or when the template has no PART_Text.
			if (_textBox == null)
			{
				return;
			}
			
			_textBox.Focus();
			_textBox.SelectAll();
		}
	}
}
