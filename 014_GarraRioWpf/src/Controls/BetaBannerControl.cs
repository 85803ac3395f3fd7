/*
 * An Image subclass that adds a resource id string and an applicability flag as dependency
 * properties. Both are only stored, and nothing here loads the image or hides it.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls
{
    internal sealed class BetaBannerControl : Image
    {
        /// <summary>
        /// The registered name matches the CLR wrapper, which XAML and bindings rely on; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ImageResourceIdProperty = DependencyProperty.Register("ImageResourceId", typeof(string), typeof(BetaBannerControl), new PropertyMetadata(null));

        public string ImageResourceId
        {
            get { return ((string)(GetValue(ImageResourceIdProperty))); }
            set { SetValue(ImageResourceIdProperty, value); }
        }

        public static readonly DependencyProperty IsApplicableProperty = DependencyProperty.Register("IsApplicable", typeof(bool), typeof(BetaBannerControl), new PropertyMetadata(false));

        public bool IsApplicable
        {
            get { return ((bool)(GetValue(IsApplicableProperty))); }
            set { SetValue(IsApplicableProperty, value); }
        }
    }
}
