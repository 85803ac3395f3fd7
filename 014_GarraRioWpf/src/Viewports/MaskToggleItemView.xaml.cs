/*
 * Code-behind for a mask toggle item view that only loads its XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;

namespace GarraRio.Wpf.Viewports
{
    [SuppressMessage("ReSharper", "once PartialTypeWithSinglePart")]
    internal sealed partial class MaskToggleItemView
    {
        #region Constructors and Destructors

        public MaskToggleItemView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
