/*
 * Holds the settings of a favourite toggle button: icon resource keys for the checked and
 * unchecked states, an inversion flag, and the image width, height and margin. Each one is a
 * dependency property registered once in the static constructor, and each CLR property only
 * forwards to GetValue or SetValue, so the values can be bound, styled or animated. The class adds
 * no behaviour of its own beyond storing these values for whatever template displays the button.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class FavouriteButton : ToggleButton
    {
        public static readonly DependencyProperty CheckedIconResourceIdProperty;

        public static readonly DependencyProperty UnCheckedIconResourceIdProperty;

        public static readonly DependencyProperty IsInvertedProperty;

        public static readonly DependencyProperty ImageWidthProperty;

        public static readonly DependencyProperty ImageHeightProperty;

        public static readonly DependencyProperty ImageMarginProperty;

        static FavouriteButton()
        {
            #region Dependency properties registration

            // Both icon keys default to the same resource key, so unless one is set, the checked
            // and unchecked states name the same icon.
            CheckedIconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.CheckedIconResourceId),
                typeof (string), typeof (FavouriteButton), new PropertyMetadata("Logo16Heart"));

            UnCheckedIconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.UnCheckedIconResourceId),
                typeof (string), typeof (FavouriteButton), new PropertyMetadata("Logo16Heart"));

            // Defaults to false, so the button starts in its non-inverted form.
            IsInvertedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.IsInverted),
                typeof (bool), typeof (FavouriteButton), new PropertyMetadata(false));


            // The cast is needed because Register checks the default against typeof(double), and a
            // default of any other type would throw while the type initialises.
            ImageWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.ImageWidth), typeof (double),
                typeof (FavouriteButton),
                new FrameworkPropertyMetadata((double) ImageDefault.IconWidthNormal));

            // The height default also reads IconWidthNormal, so by default the image is square.
            ImageHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.ImageHeight), typeof (double),
                typeof (FavouriteButton),
                new FrameworkPropertyMetadata((double) ImageDefault.IconWidthNormal));


            // Thickness is a value type, so every instance gets its own copy of this default of 3
            // on each side.
            ImageMarginProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<FavouriteButton>(c => c.ImageMargin),
                typeof (Thickness), typeof (FavouriteButton),
                new FrameworkPropertyMetadata(new Thickness(3, 3, 3, 3)));
            #endregion
        }

        public string CheckedIconResourceId
        {
            get { return (string) GetValue(CheckedIconResourceIdProperty); }
            set { SetValue(CheckedIconResourceIdProperty, value); }
        }

        public string UnCheckedIconResourceId
        {
            get { return (string) GetValue(UnCheckedIconResourceIdProperty); }
            set { SetValue(UnCheckedIconResourceIdProperty, value); }
        }

        public bool IsInverted
        {
            get { return (bool) GetValue(IsInvertedProperty); }
            set { SetValue(IsInvertedProperty, value); }
        }

        public double ImageWidth
        {
            get { return (double) GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double) GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public Thickness ImageMargin
        {
            get { return (Thickness) GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }
    }
}
