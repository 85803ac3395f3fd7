/*
 * Shows an options panel whose beta flag and position come from the view model placed in its
 * DataContext. When an OptionsPanelViewModelBase arrives, the handler copies the view model's beta
 * flag and current position into dependency properties. It then follows position changes broadcast
 * by LayoutPreferences. The view model is handed disposables that undo both subscriptions, so the
 * control keeps listening until that view model is disposed.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Layouts;
using Velbebex.Services.OptionsPanel;
using Velbebex.MVVM.Extensions;
using System.Reactive.Disposables;

namespace GarraRio.Wpf.OptionsPanel
{
    internal class OptionPanelControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to false. Only the DataContext handler changes it, since the CLR wrapper below
        /// has no setter.
        /// </summary>
        public static readonly DependencyProperty BetaFeatureProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionPanelControl>(x => x.BetaFeature), typeof(bool), typeof(OptionPanelControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ChannelNameProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionPanelControl>(_ => _.ChannelName), typeof(string), typeof(OptionPanelControl));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionPanelControl>(_ => _.Title), typeof(string), typeof(OptionPanelControl));

        public static readonly DependencyProperty PanelPositionProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionPanelControl>(_ => _.PanelPosition), typeof(PanelPosition), typeof(OptionPanelControl));

        #endregion

        #region Properties

        /// <summary>
        /// Read-only from outside. It is true when the view model's BetaFeature string is
        /// non-empty, so both null and "" give false.
        /// </summary>
        public bool BetaFeature
        {
            get { return (bool)GetValue(BetaFeatureProperty); }
        }

        public string ChannelName
        {
            get { return (string)GetValue(ChannelNameProperty); }
            set { SetValue(ChannelNameProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public PanelPosition PanelPosition
        {
            get { return (PanelPosition)GetValue(PanelPositionProperty); }
            set { SetValue(PanelPositionProperty, value); }
        }

        #endregion

        #region Constructor
        
        public OptionPanelControl()
        {
            // The style is looked up by key in the resources reachable from this control at
            // construction time. The as-cast leaves Style null if the resource found is not a
            // Style.
            Style = FindResource("OptionPanelControlStyle") as Style;
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        /// <summary>
        /// Any DataContext that is not an OptionsPanelViewModelBase, including null, returns early
        /// and leaves the previous beta flag and position in place.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var optionPanel = e.NewValue as OptionsPanelViewModelBase;
            if (optionPanel == null) return;

            SetValue(BetaFeatureProperty, !string.IsNullOrEmpty(optionPanel.BetaFeature));
            // Both unsubscriptions are registered before subscribing. Tying them to the view
            // model's disposal means the singleton's event stops holding this control once that
            // view model is disposed.
            optionPanel.ShouldDispose(Disposable.Create(() => LayoutPreferences.Instance.PanelsPositionChanged -= OnPanelsPositionChanged));
            optionPanel.ShouldDispose(Disposable.Create(() => DataContextChanged -= OnDataContextChanged));
            
            LayoutPreferences.Instance.PanelsPositionChanged += OnPanelsPositionChanged;
            // Seeds the position from the view model. Later changes arrive through
            // OnPanelsPositionChanged.
            SetValue(PanelPositionProperty, optionPanel.PanelsPosition);
        }

        /// <summary>
        /// Writes the position broadcast by LayoutPreferences straight into the dependency
        /// property, overwriting the value seeded from the view model.
        /// </summary>
        private void OnPanelsPositionChanged(PanelPosition position)
        {
            SetValue(PanelPositionProperty, position);
        }
    } 
}
