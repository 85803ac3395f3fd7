/*
 * Declares two sealed Presenter subclasses that add nothing to their base, and two content
 * controls meant as item containers.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls.ToolsPanel
{
    sealed class ToolsPanelPresenter : Presenter
    {
        #region Constructors

        public ToolsPanelPresenter()
        {
        }

        #endregion Constructors
    }

    class ToolsPanelPresenterItem : ContentControl
    {
        /// <summary>
        /// Always returns 57 and has no setter, so it never reads or writes the dependency property
        /// registered below.
        /// </summary>
        public static double RequestedHeight { get => 57D; }

        public ToolsPanelPresenterItem()
        {

        }

        /// <summary>
        /// No default value is given in the metadata, so the property starts at the double default
        /// of 0.
        /// </summary>
        public static DependencyProperty RequestedHeightProperty = DependencyProperty.Register(
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolsPanelPresenterItem>(param => ToolsPanelPresenterItem.RequestedHeight),
            typeof(double),
            typeof(ToolsPanelPresenterItem),
            new PropertyMetadata((PropertyChangedCallback)null)
        );
    }

    sealed class UtilityToolsPresenter : Presenter
    {
        public UtilityToolsPresenter() { }
    }

    sealed class UtilityToolsPresenterItem : ContentControl
    {
        /// <summary>
        /// Reports the whole offered size as used without calling the base, so the content child is
        /// never arranged.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size a)
        {
            return a;
        }
    }
}
