/*
 * Hosts an editable text annotation on a drawing canvas: the user can move it, resize it from edge
 * thumbs and edit its text, and a TextAnnotationViewModel is kept in step. When the DataContext
 * becomes a view model, AttachToViewModel finds the enclosing Canvas and builds a
 * ProportionalCoordinatesMap fed by the model's bounds. It also subscribes so that every bounds
 * update refreshes dcBounds, the pixel position and the button placement. Drag and resize handlers
 * change CurrentX, CurrentY, CurrentWidth and CurrentHeight, and the X and Y callbacks rebuild
 * Offset; the handlers then write size and proportional position back to the model. Selection
 * follows keyboard focus on the text box, with a flag that blocks re-entrant updates.
 */
using ConverterSupport;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.GarraRio.Reactive.Annotations;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Annotations;
using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GarraRio.Wpf.Graph.Annotations {
	internal sealed partial class TextAnnotationView : UserControl, INotifyPropertyChanged {

		/// <summary>
		/// The current width of the annotation in pixels.
		/// </summary>
		public double CurrentWidth {
			get => (double) GetValue (CurrentWidthProperty);
			set => SetValue (CurrentWidthProperty, value);
		}

		/// <summary>
		/// The current height of the annotation in pixels.
		/// </summary>
		public double CurrentHeight {
			get => (double) GetValue (CurrentHeightProperty);
			set => SetValue (CurrentHeightProperty, value);
		}

		/// <summary>
		/// The current X position of the annotation in pixels, from the left of the DC.
		/// </summary>
		public double CurrentX {
			get => (double) GetValue (CurrentXProperty);
			set => SetValue (CurrentXProperty, value);
		}

		/// <summary>
		/// The current Y position of the annotation in pixels, from the top of the DC.
		/// </summary>
		public double CurrentY {
			get => (double) GetValue (CurrentYProperty);
			set => SetValue (CurrentYProperty, value);
		}

		/// <summary>
		/// Combined left/top placement of the annotation, rebuilt from CurrentX and CurrentY by
		/// their change callbacks; the drag handler and the delete and arrow repositioning read
		/// their starting point from it.
		/// </summary>
		public Thickness Offset {
			get => (Thickness) GetValue (OffsetProperty);
			set => SetValue (OffsetProperty, value);
		}

		/// <summary>
		/// Renders the current value of the annotation to the textbox.
		/// </summary>
		public string CurrentValue {
			get => (string) GetValue (CurrentValueProperty);
			set => SetValue (CurrentValueProperty, value);
		}

		/// <summary>
		/// Determines if the annotation is selected.
		/// </summary>
		public bool Selected {
			get => (bool) GetValue (SelectedProperty);
			set {
				//Prevents a feedback loop from being triggered in the textbox focused
				if (mutatingSelectedProperty || Selected == value)
					return;

				// Set before focus changes so that the GotFocus and LostFocus handlers, which
				// check this flag, do not call back into this setter while it runs.
				mutatingSelectedProperty = true;

				if (value) {
					if (!Selected)
						AnnotationTextBox.Focus ();
				} else {
					//Remove selection
					Keyboard.ClearFocus ();
				}

				// The stored value is written only after focus has been moved, and the flag is
				// cleared afterwards so later focus events can change selection again.
				SetValue (SelectedProperty, value);
				mutatingSelectedProperty = false;
			}
		}

		/// <summary>
		/// The property name comes from a typed expression, so it follows a rename of the CLR
		/// property; width and height start at 0 and have no change callback.
		/// </summary>
		public static readonly DependencyProperty CurrentWidthProperty =
			DependencyProperty.Register (ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.CurrentWidth), typeof (double),
				typeof (TextAnnotationView), new PropertyMetadata (0d));

		public static readonly DependencyProperty CurrentHeightProperty =
			DependencyProperty.Register (ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.CurrentHeight), typeof (double),
				typeof (TextAnnotationView), new PropertyMetadata (0d));

		/// <summary>
		/// X and Y carry change callbacks that rebuild Offset, so any assignment to CurrentX or
		/// CurrentY also moves the annotation.
		/// </summary>
		public static readonly DependencyProperty CurrentXProperty = DependencyProperty.Register (
			ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.CurrentX), typeof (double),
			typeof (TextAnnotationView), new PropertyMetadata (0d, OnDesiredXChanged));

		public static readonly DependencyProperty CurrentYProperty = DependencyProperty.Register (
			ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.CurrentY), typeof (double),
			typeof (TextAnnotationView), new PropertyMetadata (0d, OnDesiredYChanged));

		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register (
			ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.Offset), typeof (Thickness),
			typeof (TextAnnotationView),
			new UIPropertyMetadata (new Thickness (0, 0, 0, 0)));

		public static readonly DependencyProperty CurrentValueProperty =
			DependencyProperty.Register (ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.CurrentValue), typeof (string),
				typeof (TextAnnotationView), new PropertyMetadata (null));

		public static readonly DependencyProperty SelectedProperty =
			DependencyProperty.Register (ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView> (theView => theView.Selected), typeof (bool),
				typeof (TextAnnotationView), new PropertyMetadata (false));

		/// <summary>
		/// Raised for the plain CLR layout properties below, which are not dependency properties
		/// and need this event to update bindings.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		private int _deleteIconColumnIndex = 1;

		/// <summary>
		/// Grid column of the delete icon; RepositionDeleteButton swaps it with TextBoxColumnIndex,
		/// and AdjustToMiddleOfTextBox reads the backing field to choose its horizontal adjustment.
		/// </summary>
		public int DeleteIconColumnIndex {
			get => _deleteIconColumnIndex;
			set {
				if (_deleteIconColumnIndex == value)
					return;
				_deleteIconColumnIndex = value;
				var handler = PropertyChanged;
				handler?.Invoke (this, new PropertyChangedEventArgs (nameof (DeleteIconColumnIndex)));
			}
		}

		private int _textBoxColumnIndex = 0;

		public int TextBoxColumnIndex {
			get => _textBoxColumnIndex;
			set {
				if (_textBoxColumnIndex == value)
					return;
				_textBoxColumnIndex = value;
				var handler = PropertyChanged;
				handler?.Invoke (this, new PropertyChangedEventArgs (nameof (TextBoxColumnIndex)));
			}
		}

		private int _arrowButtonRowIndex = 1;

		/// <summary>
		/// Besides its own name, this setter raises change notifications for ActiveUp and
		/// ActiveDown, because both are computed from this index and have no setters of their own.
		/// </summary>
		public int ArrowButtonRowIndex {
			get => _arrowButtonRowIndex;
			set {
				if (_arrowButtonRowIndex == value)
					return;
				_arrowButtonRowIndex = value;
				var handler = PropertyChanged;
				handler?.Invoke (this, new PropertyChangedEventArgs (nameof (ArrowButtonRowIndex)));
				var handler2 = PropertyChanged;
				handler2?.Invoke (this, new PropertyChangedEventArgs (nameof (ActiveUp)));
				var handler3 = PropertyChanged;
				handler3?.Invoke (this, new PropertyChangedEventArgs (nameof (ActiveDown)));
			}
		}

		private int _textBoxRowIndex = 0;

		public int TextBoxRowIndex {
			get => _textBoxRowIndex;
			set {
				if (_textBoxRowIndex == value)
					return;
				_textBoxRowIndex = value;
				var handler = PropertyChanged;
				handler?.Invoke (this, new PropertyChangedEventArgs (nameof (TextBoxRowIndex)));
			}
		}

		/// <summary>
		/// Reads the feature flag on every access, passing true as the second argument.
		/// </summary>
		public bool AddArrowButtonVisible => FeatureFlag.IsEnabled ("2023_JULY_RELEASE_ARROW_ANNOTATION", true);
		
		public bool ActiveUp => ArrowButtonRowIndex == 1;
		
		public bool ActiveDown => ArrowButtonRowIndex == 0;

		public void SelectAnnotation () {
			Selected = true;
		}

		/// <summary>
		/// The view model for this annotation view.
		/// </summary>
		TextAnnotationViewModel annotation;

		/// <summary>
		/// The coordinates map from proportional to absolute co-ordinates and vice versa.
		/// </summary>
		ProportionalCoordinatesMap coordinatesMap;

		/// <summary>
		/// True only while the Selected setter is moving focus; the focus handlers skip their work
		/// while it is set.
		/// </summary>
		Boolean mutatingSelectedProperty;
		/// <summary>
		/// Makes OnRender select the annotation only once, on its first render.
		/// </summary>
		bool selectedOnFirstRender;
		/// <summary>
		/// True when the height was last set by a vertical resize, false when it follows the text
		/// height; while false, widening snaps the height back to the text height.
		/// </summary>
		bool placedByDrag = true;
		/// <summary>
		/// Drawing-area bounds in pixels, taken from the bounds subscription; every clamp in the
		/// drag and resize code measures against it.
		/// </summary>
		RectangleF dcBounds;
		/// <summary>
		/// Enclosing Canvas found in AttachToViewModel; RepositionArrowButton uses its height, and
		/// OnRender repositions buttons only once it is set.
		/// </summary>
		private Canvas _fullSizeCanvas;
		
		private Canvas FullSizeCanvas {
			get => _fullSizeCanvas;
			set => _fullSizeCanvas = value;
		}


		public TextAnnotationView () {
			InitializeComponent ();
		}

		/// <summary>
		/// Height the text needs: the text box's scrollable extent plus a fixed margin, so it grows
		/// as lines are added.
		/// </summary>
		private double TextBoxHeight => this.AnnotationTextBox.ExtentHeight + IntLookup.bqz (51);

		/// <summary>
		/// The first element of the returned tuple is the new left position and the second the new
		/// width. Example: width 100, change +20, x 50, minimum 30 gives (70, 80); with minimum 90
		/// the width stops at 90 and x moves only by 10, giving (60, 90).
		/// </summary>
		private static (double Width, double HorizontalChange) ComputeNew (double initialElementWidth,
			double horizontalChange, double currentX, double newWidth) {
			if (newWidth < initialElementWidth - horizontalChange) {
				return (currentX + horizontalChange, initialElementWidth - horizontalChange);
			}

			// Shrinking would go below the minimum, so x moves only by the width actually lost and
			// the width stays at the minimum.
			var boundedByMinSize = initialElementWidth - newWidth;
			return (currentX + boundedByMinSize, newWidth);
		}

		/// <summary>
		/// Used when the moving edge grows the element. Example: width 100, change -20, x 50 gives
		/// x 30 and width 120; the first element is the new position, the second the new width.
		/// </summary>
		private static (double HorizontalChange, double Width) ApproximateSameDirectionDragResults (
			double initialElementWidth,
			double horizontalChange, double currentX, float minAnnotationSize) {
			var absoluteX = currentX + horizontalChange;

			var absoluteRightEdge = initialElementWidth + Math.Abs (horizontalChange);

			//if the bounds are less than the min size, this fixes it, approximately
			if (absoluteX < minAnnotationSize) {
				// When the new position falls below the limit, the width is instead derived from
				// how far the old position was above it: x 15, change -20, limit 10 gives width
				// 100 + 15 - 10 = 105.
				absoluteRightEdge = initialElementWidth + currentX - minAnnotationSize;
			}

			return (absoluteX, absoluteRightEdge);
		}

		/// <summary>
		/// A zero or negative change grows from the moving edge and takes the approximate path; a
		/// positive change shrinks and is held at the minimum size by ComputeNew.
		/// </summary>
		private static (double HorizontalChange, double Width) ComputeSameDirectionDragResult (
			double initialElementWidth,
			double horizontalChange, double currentX, double newWidth, float minAnnotationSize) {
			if (horizontalChange <= 0) {
				return ApproximateSameDirectionDragResults (initialElementWidth, horizontalChange, currentX,
					minAnnotationSize);
			}

			return ComputeNew (initialElementWidth, horizontalChange, currentX, newWidth);
		}

		/// <summary>
		/// Each resize thumb carries its ResizeDirection in Tag; a thumb without one is ignored.
		/// </summary>
		private void ThumbOnDragDelta (object sender, DragDeltaEventArgs e) {
			if (sender is not Thumb {Tag: ResizeDirection resizeDirection})
				return;

			var width = CurrentWidth;
			var height = CurrentHeight;

			if (Math.Abs (e.HorizontalChange) > 0) {
				//if the drag direction is right and the parent constrains the width
				if (resizeDirection.HasFlag (ResizeDirection.Right)) {
					// The new width is capped so the right edge stays inside the drawing area less
					// fixed margins, and is never below MinWidth.
					width = Math.Max (MinWidth, Math.Min (dcBounds.Right - CurrentX - IntLookup.bqz (11) - IntLookup.bqz (8), CurrentWidth + e.HorizontalChange));
				}
				else if (resizeDirection.HasFlag (ResizeDirection.Left)) {
					// The left edge moves both position and width; minX is passed as the size
					// limit and also clamps the new position.
					var minX = dcBounds.Left + IntLookup.bqy (2) - IntLookup.bqy (6);
					(var newX, var newWidth) = ComputeSameDirectionDragResult (CurrentWidth, e.HorizontalChange,
						CurrentX, AnnotationTextBox.MinWidth, minX);
					CurrentX = Math.Max (minX, newX);
					width = newWidth;
				}

				//Now track the width changes
				if ((resizeDirection == ResizeDirection.Right && e.HorizontalChange < 0) ||
					(resizeDirection == ResizeDirection.Left && e.HorizontalChange > 0)) {
					//check if the height jumped
					if (Math.Abs (TextBoxHeight - CurrentHeight) < IntLookup.bqz (52))
						placedByDrag = false;
				}

				// Only the plain Right or Left direction reaches these checks, not a combined
				// corner flag; a horizontal shrink that leaves the height close to the text height
				// hands height control back to the text, and widening then snaps to it.
				if ((resizeDirection == ResizeDirection.Right && e.HorizontalChange > 0) ||
					(resizeDirection == ResizeDirection.Left && e.HorizontalChange < 0)) {
					if (placedByDrag == false)
						height = TextBoxHeight;
				}
			}

			if (Math.Abs (e.VerticalChange) > 0) {
				if (resizeDirection.HasFlag (ResizeDirection.Bottom)) {
					var newHeight = CurrentHeight + e.VerticalChange;
					var maxHeight = dcBounds.Bottom - CurrentY - IntLookup.bqz (33) - IntLookup.bqz (8);
					// The bottom edge is capped to stay inside the drawing area less fixed
					// margins.
					height = Math.Max (MinWidth, Math.Min (maxHeight, newHeight));
				} //if the drag direction is up and the parent constrains the height
				else if (resizeDirection.HasFlag (ResizeDirection.Top)) {
					(var newY, var movedHeight) = ComputeSameDirectionDragResult (height, e.VerticalChange,
						CurrentY, Math.Max (TextBoxHeight, AnnotationTextBox.MinHeight), IntLookup.bqy (2));
					// The top edge changes Y and height together; Y is held at a fixed minimum
					// offset.
					CurrentY = Math.Max (IntLookup.bqz (8), newY);
					height = movedHeight;
				}

				// Any vertical resize marks the height as user-chosen, so later widening does not
				// reset it.
				if (resizeDirection.HasFlag (ResizeDirection.Top) ||
					resizeDirection.HasFlag (ResizeDirection.Bottom))
					placedByDrag = true;
			}

			CurrentWidth = width;
			// The height is never allowed below what the text needs, whatever the drag produced.
			CurrentHeight = Math.Max (height, TextBoxHeight);

			// Size goes to the view model first, then the proportional position, then the buttons
			// are placed for the new size.
			OnSizeChanged ();
			OnDesiredChanged ();
			RepositionButtons ();
		}

		private double GetMiddleOfTextBox (double x) => x - AdjustToMiddleOfTextBox ();

		private double GetBoundedSize (double x) => x + AdjustToMiddleOfTextBox ();

		/// <summary>
		/// Horizontal offset between CurrentX and the stored proportional X; it depends on which
		/// column holds the delete icon, so the stored position stays put when the icon swaps
		/// sides.
		/// </summary>
		private int AdjustToMiddleOfTextBox () {
			if (_deleteIconColumnIndex != 0)
				return IntLookup.bqw (9);
			return IntLookup.bqw (29);
		}
		
		private double GetMiddleOfArrow (double y) => y - AdjustToMiddleOfArrowButton ();

		private double GetBoundedHeight (double y) => y + AdjustToMiddleOfArrowButton ();

		/// <summary>
		/// Vertical counterpart of the text-box adjustment, chosen by whether the arrow button sits
		/// above or below the text box.
		/// </summary>
		private int AdjustToMiddleOfArrowButton () {
			if (_arrowButtonRowIndex != 0)
				return 2;
			return IntLookup.bqw (72);
		}

		/// <summary>
		/// These helpers add the two arguments and clamp the sum to the drawing area, so argument
		/// order does not change the result.
		/// </summary>
		private double GetRightBoundedSize (double lastX, double horizontalChange) =>
			Math.Min (dcBounds.Right - ActualWidth - IntLookup.bqz (8) + IntLookup.bqz (9),
				lastX + horizontalChange);

		private double GetLeftBoundedSize (double lastX, double horizontalChange) =>
			Math.Max (dcBounds.Left + IntLookup.bqy (2) - IntLookup.bqy (6), lastX + horizontalChange);

		private double GetTopBoundedSize (double lastY, double verticalOffset) =>
			Math.Max (dcBounds.Top + IntLookup.bqy (2), lastY + verticalOffset);
		private double GetBottomBoundedSize (double lastY, double verticalChange) =>
			Math.Min (dcBounds.Bottom - ActualHeight - IntLookup.bqz (8) + IntLookup.bqz (9), lastY + verticalChange);
		
		/// <summary>
		/// Moves the whole annotation, clamping each axis only in the direction it moved; an axis
		/// with zero change is left as it is.
		/// </summary>
		private void DragAnnotation (object sender, DragDeltaEventArgs e) {

			if (annotation == null)
				return;
			
			var initialOffset = Offset;
			// The starting point comes from Offset, which mirrors CurrentX and CurrentY.
			var lastX = initialOffset.Left;
			var lastY = Offset.Top;

			double? newX = null;
			double? newY = null;

			switch (e.VerticalChange) {
				case > 0:
					newY = GetBottomBoundedSize (e.VerticalChange, lastY);
					break;
				case < 0:
					newY = GetTopBoundedSize (e.VerticalChange, lastY);
					break;
			}

			switch (e.HorizontalChange) {
				case > 0:
					newX = GetRightBoundedSize (e.HorizontalChange, lastX);
					break;
				case < 0:
					newX = GetLeftBoundedSize (e.HorizontalChange, lastX);
					break;
			}

			// Each axis assignment fires its change callback, which rebuilds Offset.
			if (newX.HasValue)
				CurrentX = newX.Value;

			if (newY.HasValue)
				CurrentY = newY.Value;

			Selected = true; //force update the thumb visibility
			
			// Writes the new proportional position to the view model before the buttons are
			// reconsidered.
			OnDesiredChanged ();
			RepositionButtons ();
		}

		private void RepositionButtons () {
			var deleteButtonMoved = RepositionDeleteButton ();
			var arrowButtonMoved = RepositionArrowButton ();
			// The non-short-circuit OR makes both repositioning methods run; if either reports a
			// change, the pixel position is recomputed because the adjustment depends on the new
			// indices.
			if (deleteButtonMoved | arrowButtonMoved)
				OnPositionChanged ();
		}

		/// <summary>
		/// Repositions the delete button.
		/// </summary>
		private bool RepositionDeleteButton () {
			// Compares the space left to the drawing area's right edge with the annotation's width
			// plus a margin.
			var rightMark = dcBounds.Right - Offset.Left;
			var middleMark = CurrentWidth + IntLookup.bqz (11);

			// Near the edge the icon moves to column 0 and the text box to column 1. Between the
			// inner and outer thresholds nothing changes, which stops the icon from flipping on
			// every small movement.
			if (Math.Abs (rightMark - middleMark) < IntLookup.bqz (41)) {
				DeleteIconColumnIndex = 0;
				TextBoxColumnIndex = 1;
				DeleteButton.Margin = new Thickness (0, IntLookup.bqz (53), IntLookup.bqz (54), 0);
				return true;
			}

			// Once clearly away from the edge, the icon returns to the right-hand column; this
			// branch also reports true when the indices already held these values.
			if (Math.Abs (rightMark - middleMark) > IntLookup.bqz (55)) {
				DeleteIconColumnIndex = 1;
				TextBoxColumnIndex = 0;
				DeleteButton.Margin = new Thickness (IntLookup.bqz (54), IntLookup.bqz (53), 0, 0);
				return true;
			}

			return false;
		}

		private bool RepositionArrowButton () {
			var bottomMark = dcBounds.Bottom - Offset.Top;
			var middleMark = CurrentHeight + IntLookup.bqz (33);
			// Unlike the delete button, the inner threshold scales with the canvas height and the
			// outer one adds a fixed margin to it.
			var bufferSize = FullSizeCanvas.ActualHeight / IntLookup.bqz (17);
			var outerBufferSize = bufferSize + IntLookup.bqz (11);

			if (Math.Abs (bottomMark - middleMark) < bufferSize) {
				ArrowButtonRowIndex = 0;
				TextBoxRowIndex = 1;
				return true;
			}

			if (Math.Abs (bottomMark - middleMark) > outerBufferSize) {
				ArrowButtonRowIndex = 1;
				TextBoxRowIndex = 0;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inverse of OnDesiredChanged: turns the model's proportional position into pixels and
		/// subtracts the button-dependent adjustments. It needs coordinatesMap and annotation from
		/// AttachToViewModel.
		/// </summary>
		private void OnPositionChanged () {
			CurrentX = GetMiddleOfTextBox (coordinatesMap.ProportionalXToAbsolute (annotation.ProportionalX));
			CurrentY = GetMiddleOfArrow (coordinatesMap.ProportionalYToAbsolute (annotation.ProportionalY));
		}

		private void OnSizeChanged () {
			annotation.AbsoluteWidth = CurrentWidth;
			annotation.AbsoluteHeight = CurrentHeight;
		}

		/// <summary>
		/// Adds the same adjustments back before converting to proportional coordinates, so a round
		/// trip through OnPositionChanged yields the same CurrentX and CurrentY.
		/// </summary>
		private void OnDesiredChanged () {
			annotation.ProportionalX = coordinatesMap.AbsoluteXToProportional (GetBoundedSize (CurrentX));
			annotation.ProportionalY = coordinatesMap.AbsoluteYToProportional (GetBoundedHeight (CurrentY));
		}

		/// <summary>
		/// Static change callback for CurrentX; an unexpected sender or value type raises
		/// ArgumentException instead of being ignored.
		/// </summary>
		private static void OnDesiredXChanged (DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is not TextAnnotationView annotationView
				|| e.NewValue is not double value)
				throw new ArgumentException (String.Format (StringVault.GetString (59323), d, e.NewValue));

			annotationView.OnCurrentXChanged (value);
		}

		/// <summary>
		/// CurrentX already holds x here, and Y is taken unchanged from CurrentY.
		/// </summary>
		private void OnCurrentXChanged (double x) {
			Offset = new Thickness (x, CurrentY, 0, 0);
		}

		private static void OnDesiredYChanged (DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is not TextAnnotationView annotationView
				|| e.NewValue is not double value)
				throw new ArgumentException (String.Format (StringVault.GetString (59188), d, e.NewValue));

			annotationView.OnCurrentYChanged (value);
		}

		private void OnCurrentYChanged (double y) {
			Offset = new Thickness (CurrentX, y, 0, 0);
		}

		/// <summary>
		/// Buttons are rechecked on every render once the canvas is known, because layout changes
		/// can move the annotation relative to the edges.
		/// </summary>
		protected override void OnRender (DrawingContext drawingContext) {
			base.OnRender (drawingContext);

			if (FullSizeCanvas != null)
				RepositionButtons ();

			// After the first render this returns early, so selection is forced only once.
			if (selectedOnFirstRender)
				return;

			Selected = true;
			selectedOnFirstRender = true;
		}

		/// <summary>
		/// Any other DataContext value is ignored and the current view model stays attached.
		/// </summary>
		private void OnDataContextChanged (object sender, DependencyPropertyChangedEventArgs e) {
			if (e.NewValue is not TextAnnotationViewModel newAnnotation)
				return;

			annotation = newAnnotation;
			AttachToViewModel ();
		}

		/// <summary>
		/// Attaches this instance to the view model.
		/// </summary>
		private void AttachToViewModel () {

			// Without an enclosing Canvas nothing is attached: no coordinate map, no bounds
			// subscription and no focus handlers.
			FullSizeCanvas = VisualTreeSearch.FindAncestor<Canvas> (this);
			if (FullSizeCanvas == null)
				return;

			// Seeded with the current bounds so that subscribing later delivers them at once.
			var boundsSubject = new BehaviorSubject<RectangleF> (annotation.Bounds);

			annotation.ShouldDispose (annotation.AttachMethodUp (() => annotation.Bounds, bounds => boundsSubject.OnNext (bounds)));

			// The map is built before the subscription below, because the subscription calls
			// OnPositionChanged, which uses the map, as soon as it replays the current bounds.
			coordinatesMap = new ProportionalCoordinatesMap (boundsSubject);
			annotation.ShouldDispose (coordinatesMap);

			// Size and text are copied before subscribing, so the first RepositionButtons call
			// sees the model's width and height.
			CurrentWidth = annotation.AbsoluteWidth;
			CurrentHeight = annotation.AbsoluteHeight;
			CurrentValue = annotation.Value;

			var boundsSubscription = boundsSubject.Subscribe (bounds => {
				dcBounds = bounds;
				OnPositionChanged ();
				RepositionButtons ();
			});
			annotation.ShouldDispose (boundsSubscription);

			// Focus drives selection: losing focus clears Selected and gaining it sets Selected;
			// the detach disposables are owned by the view model.
			AnnotationTextBox.LostFocus += RecordoverHighligh;
			AnnotationTextBox.GotFocus += RemoveEditorHighlight;

			annotation.ShouldDispose (System.Reactive.Disposables.Disposable.Create (() => AnnotationTextBox.LostFocus -= RecordoverHighligh));
			annotation.ShouldDispose (System.Reactive.Disposables.Disposable.Create (() => AnnotationTextBox.GotFocus -= RemoveEditorHighlight));
		}

		/// <summary>
		/// Runs on GotFocus; skipped while the Selected setter itself is changing focus.
		/// </summary>
		private void RemoveEditorHighlight (object sender, RoutedEventArgs _) {
			if (mutatingSelectedProperty == false)
				Selected = true;
		}

		private void RecordoverHighligh (object sender, RoutedEventArgs e) {
			if (mutatingSelectedProperty == false)
				Selected = false;
		}

		/// <summary>
		/// Copies the text to the view model, normalizes carriage returns in each added range, then
		/// adjusts the height after layout.
		/// </summary>
		private void TextChangeHandler (object sender, TextChangedEventArgs changedEvents) {
			annotation.Value = CurrentValue;

			var textRemoved = false;

			// A removal anywhere allows the height to shrink later; without one the height can
			// only grow.
			foreach (var e in changedEvents.Changes) {
				if (e.RemovedLength > 0) {
					textRemoved = true;
				}

				if (e.AddedLength != 0) {
					AnnotationTextBox.Select (e.Offset, e.AddedLength);
					// A lone carriage return is widened to "\r\n". The caret is then moved past
					// the widened text.
					if (AnnotationTextBox.SelectedText.Replace ("\r\n", "").Contains ("\r")) {
						// Example: "a\rb\r\n" becomes "a\rb\r" and then "a\r\nb\r\n"; existing
						// pairs are collapsed first so they are not doubled.
						var widened = AnnotationTextBox.SelectedText.Replace ("\r\n", "\r").Replace ("\r", "\r\n");
						AnnotationTextBox.SelectedText = widened;
						AnnotationTextBox.Select (e.Offset + widened.Length, 0);
					}
					else
						AnnotationTextBox.Select (e.Offset + e.AddedLength, 0);
				}
			}

			// Deferred at Background priority so that ExtentHeight reflects the new text before
			// TextBoxHeight is read.
			Dispatcher.BeginInvoke (
				new Action (delegate {
					// After a removal the height is set to the text height, so it can shrink;
					// otherwise the current height is kept unless the text needs more.
					var value = Math.Max (textRemoved ? TextBoxHeight : CurrentHeight, TextBoxHeight);
					// Changes below the threshold are ignored to avoid small height adjustments.
					if (Math.Abs (value - CurrentHeight) < IntLookup.bqz (52))
						return;
					CurrentHeight = value;
					// The height now follows the text, so later widening keeps snapping it to the
					// text height.
					placedByDrag = false;
					OnSizeChanged ();
				}),
				DispatcherPriority.Background);
		}

		/// <summary>
		/// Shows the move cursor over the whole application while the pointer is over the
		/// annotation; leaving clears the override.
		/// </summary>
		private void TextAnnotation_OnMouseEnter (object sender, MouseEventArgs e) {
			Mouse.OverrideCursor = Cursors.SizeAll;
			e.Handled = true;
		}

		private void TextAnnotation_OnMouseLeave (object sender, MouseEventArgs e) {
			Mouse.OverrideCursor = null;
			e.Handled = true;
		}

		/// <summary>
		/// Selects the annotation as soon as a thumb drag begins, and marks the event handled so it
		/// stops here.
		/// </summary>
		private void ThumbOnDragStarted (object sender, DragStartedEventArgs e) {
			Selected = true;

			e.Handled = true;
		}

		/// <summary>
		/// A mouse-up on the annotation also selects it, which moves focus to the text box through
		/// the Selected setter.
		/// </summary>
		private void TextAnnotation_OnMouseUp (object sender, MouseButtonEventArgs e) {
			Selected = true;
		}
	}
}
