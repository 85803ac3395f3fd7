/*
 * Hosts a help popup whose text is picked by a help id and which can show an optional link.
 * Assigning a non-empty HyperlinkId through its property switches the link on. Following the link
 * starts a process with that string, then closes the popup through IsOpen.
 */
namespace GarraRio.Wpf.Controls
{
	using System.Diagnostics;
	using Velbebex.MVVM.Extensions;
	using Velbebex.Resources;
	using GarraRio.Resources;

	internal sealed partial class ContextHelpPopup
	{
		/// <summary>
		/// The registered name comes from the HelpId expression, so it always matches the wrapper
		/// property. While nothing is set, HelpId yields ResourceIds.ExMsgToDo.
		/// </summary>
		public static readonly System.Windows.DependencyProperty HelpIdProperty = System.Windows.DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(obj => obj.HelpId), typeof(string), typeof(ContextHelpPopup), new System.Windows.PropertyMetadata(ResourceIds.ExMsgToDo));
		public static readonly System.Windows.DependencyProperty HyperlinkProperty = System.Windows.DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(obj => obj.HyperlinkId), typeof(string), typeof(ContextHelpPopup), new System.Windows.PropertyMetadata(""));
		public static readonly System.Windows.DependencyProperty HyperlinkVisibleProperty = System.Windows.DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ContextHelpPopup>(obj => obj.IsHyperlinkVisible), typeof(bool), typeof(ContextHelpPopup), new System.Windows.PropertyMetadata(false));

		public ContextHelpPopup()
		{
			this.InitializeComponent();
		}

		public string HelpId
		{
			get
			{
				return (string)this.GetValue(HelpIdProperty);
			}
			set
			{
				this.SetValue(HelpIdProperty, value);
			}
		}

		public string HyperlinkId
		{
			get
			{
				return (string)this.GetValue(HyperlinkProperty);
			}
			set
			{
				this.SetValue(HyperlinkProperty, value);
				// This setter can only switch visibility on. Setting the id back to an empty
				// string leaves IsHyperlinkVisible true.
				if (value != "")
				{
					this.IsHyperlinkVisible = true;
				}
			}
		}

		public string LinkMessage
		{
			get
			{
				return CommonResourceIds.LinkGoToHelp;
			}
		}

		public bool IsHyperlinkVisible
		{
			get
			{
				return (bool)this.GetValue(HyperlinkVisibleProperty);
			}
			set
			{
				this.SetValue(HyperlinkVisibleProperty, value);
			}
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			// The stored HyperlinkId string is passed to Process.Start, not the Uri carried by the
			// event.
			Process.Start(this.HyperlinkId);
			this.IsOpen = false;
		}
	}
}
