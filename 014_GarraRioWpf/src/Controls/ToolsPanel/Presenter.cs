/*
 * Single-selection list box that wraps each item in a ToolsPanelPresenterItem container and adds
 * an int InternalMargin dependency property, with a default of 5, that derived presenters inherit.
 */
namespace GarraRio.Wpf.Controls.ToolsPanel
{
    [System.Windows.StyleTypedProperty(Property="ItemContainerStyle", StyleTargetType=typeof(ToolsPanelPresenterItem))]
    class Presenter : System.Windows.Controls.ListBox
    {
        // Methods
        public Presenter()
        {
            SelectionMode = System.Windows.Controls.SelectionMode.Single;
            // Ties the selection to the bound collection view's current item in both directions,
            // so moving currency elsewhere changes what is selected here.
            IsSynchronizedWithCurrentItem = true;
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new ToolsPanelPresenterItem();
        }

        /// <summary>
        /// Items already of the container type are shown as they are; any other item gets a new
        /// container from the override above.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is ToolsPanelPresenterItem);
        }

        // Properties
        public int InternalMargin
        {
            get => (int)GetValue(InternalMarginProperty);
            
            set => SetValue(InternalMarginProperty, value);
            
        }

        // Fields
        public static readonly System.Windows.DependencyProperty InternalMarginProperty = System.Windows.DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<Presenter>(obj => obj.InternalMargin), typeof(int), typeof(Presenter), new System.Windows.UIPropertyMetadata(5));
    }
}
