using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.ViewModels.Notes;


namespace GarraRio.Wpf.Notes
{
    internal sealed partial class NotesView
    {
        /// <summary>
        ///     The minimum (top) relative position control
        /// </summary>
        private double _minimumPosition;

        /// <summary>
        ///     The maximum (bottom) relative position control
        /// </summary>
        private double _maximumPosition;

        /// <summary>
        ///     <para>
        ///         The height and vertical margin which must be added to the notes text
        ///         in order to ensure that the value covers the height of the notes text
        ///         without inducing vertical scrolling.
        ///     </para>
        /// </summary>
        private double _textHeightAdjustment;

        /// <summary>
        ///     The DPI-based height of a pixel
        /// </summary>
        private double _pixelHeight;

        /// <summary>
        ///     Whether a change of the notes text can update the height
        /// </summary>
        private bool _canUpdateHeight;


        /// <summary>
        ///     Creates a new instance of the object
        /// </summary>
        public NotesView()
        {
            // The presentation source is usually not attached yet here, so the pixel height starts
            // as the fallback value until the view is loaded.
            InitializeComponent();
            InitializePixelHeight();
        }


        /// <summary>
        ///     Called when this view is loaded
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="args">The event args</param>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Read the scale again now that the view is attached to a presentation source.
            InitializePixelHeight();
            InitializeTextBounds();
            // The handler never reads its arguments, so passing null runs a resize with the
            // current text.
            OnNotesTextChanged(null, null);
        }

        protected override void OnDpiChanged(DpiScale scaleInfo, DpiScale newDpi)
        {
            base.OnDpiChanged(scaleInfo, newDpi);
            // A new DPI changes the measured line heights, so the bounds are measured again and
            // the height is recomputed.
            InitializeTextBounds();
            OnNotesTextChanged(null, null);
        }

        /// <summary>
        ///     Measures the minimum and maximum text heights and the height adjustment
        /// </summary>
        private void InitializeTextBounds()
        {
            string GetMinimumText()
            {
                return string.Join(
                    "",
                    Enumerable.Repeat(Environment.NewLine, 1)) +
                       Environment.NewLine;
            }

            string GetMaximumText()
            {
                return string.Join(
                    "",
                    Enumerable.Repeat(Environment.NewLine, 2)) +
                       Environment.NewLine;
            }


            // Two line breaks measure as a two-line height, which is the smallest the text area
            // may ask for.
            string minimumText = GetMinimumText();

            _minimumPosition = BoundTextMeasurement(
                minimumText);

            // The height of one line break is added on top of the clamped text height.
            _textHeightAdjustment = BoundTextMeasurement(
                Environment.NewLine);

            // Three line breaks give the three-line ceiling for the text height.
            string maximumText = GetMaximumText();

            _maximumPosition = BoundTextMeasurement(
                maximumText);

            // Text changes before this point are ignored, because the bounds are still zero.
            _canUpdateHeight = true;
        }

        /// <summary>
        ///     Called when the notes text changes
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="args">The event args</param>
        private void OnNotesTextChanged(object sender, TextChangedEventArgs args)
        {
            // Text changes that come in before the bounds are measured must not request a resize.
            if (!_canUpdateHeight)
            {
                return;
            }

            // The extra line break makes a trailing empty line count toward the height. The width,
            // less 23, bounds the wrapping; a width of zero or less leaves it unbounded.
            double textHeight = BoundTextMeasurement(
                NotesText.Text + Environment.NewLine,
                NotesText.ActualWidth - 23);

            Thickness padding = NotesText.Padding;

            // Clamp to the two-to-three line range, then add the adjustment. With a line height of
            // 16, the range is 32 to 48 and the adjustment is 16.
            textHeight = Math.Max(
                Math.Min(_maximumPosition, textHeight),
                _minimumPosition) + _textHeightAdjustment;

            double requestedHeight =
                padding.Top +
                NotesText.Padding.Bottom +
                NotesText.Margin.Top +
                NotesText.Margin.Bottom + textHeight;


            // Differences smaller than four device pixels are ignored, which avoids resize
            // feedback. At a scale of 1.25 this is 3.2 units.
            if (Math.Abs(requestedHeight - ActualHeight) < 4 / _pixelHeight)
            {
                return;
            }


            double ratio = requestedHeight / ActualHeight;

            // Without a notes view model there is nowhere to send the request, so nothing happens.
            if (!(DataContext is NotesViewModel viewModel))
            {
                return;
            }


            viewModel.RatioChangeRequest.Execute(ratio);
        }


        /// <summary>
        ///     Bounds the measurement in the dimensions of the text box
        /// </summary>
        /// <param name="text">
        ///     The text
        /// </param>
        /// <param name="boundary">
        ///     The width boundary.
        /// </param>
        /// <returns>
        ///     The bounded height
        /// </returns>
        private double BoundTextMeasurement(
            string text,
            double boundary = -1)
        {
            var typeface = new Typeface(
                NotesText.FontFamily,
                NotesText.FontStyle,
                NotesText.FontWeight,
                NotesText.FontStretch);


            var boundedText = new FormattedText(
                text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                NotesText.FontSize,
                Brushes.Black,
                _pixelHeight)
            {
                Trimming = TextTrimming.None
            };


            // A boundary of zero or less means the text is measured without wrapping.
            if (boundary > 0)
            {
                boundedText.MaxTextWidth = boundary;
            }

            return boundedText.Height;
        }

        /// <summary>
        ///     Initializes the pixel height/width
        /// </summary>
        private void InitializePixelHeight()
        {
            PresentationSource source = PresentationSource.FromVisual(
                this);

            // M22 is the vertical device scale, for example 1.5 at 144 DPI. The fallback is 4.0
            // when there is no source.
            _pixelHeight = source?.CompositionTarget?.TransformToDevice.M22 ?? 4.0;
        }
    }
}
