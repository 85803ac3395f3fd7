/*
 * Abstract base for labelled tool buttons that can show a beta marker. BetaIconVisible is publicly
 * settable and starts Hidden, which in WPF keeps the element's layout space without drawing it.
 * BetaIconResource is a read-only string that only subclasses can set through the protected key.
 */
using JetBrains.Annotations;
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal abstract class MoreToolsButton : ImageLabelledButton
    {
		public Visibility BetaIconVisible
		{
			get => (Visibility) GetValue( BetaIconVisibleProperty);
			set => SetValue( BetaIconVisibleProperty, value);
		}

		public string BetaIconResource
		{
			get => (string) GetValue( BetaIconResourceProperty);
			protected set => SetValue( BetaIconResourcePropertyKey, value);
		}


		public static readonly DependencyProperty BetaIconVisibleProperty = DependencyProperty.Register(
			( (Expression<Func<MoreToolsButton, object>>) (o => o.BetaIconVisible)).GetPropertyNameFromTypedExpression(),
			typeof (Visibility),
			typeof (MoreToolsButton),
			new FrameworkPropertyMetadata(Visibility.Hidden)
		);

		protected MoreToolsButton()
		{}

		protected static readonly DependencyPropertyKey BetaIconResourcePropertyKey = DependencyProperty.RegisterReadOnly(
			( (Expression<Func<MoreToolsButton, object>>) (o => o.BetaIconResource)).GetPropertyNameFromTypedExpression(),
			typeof( string),
			typeof( MoreToolsButton),
			new PropertyMetadata( "")
		);

		/// <summary>
		/// Kept below its key because static fields initialize in source order and the key must
		/// exist first.
		/// </summary>
		public static readonly DependencyProperty BetaIconResourceProperty = BetaIconResourcePropertyKey.DependencyProperty;
    }
}
