/*
 * Edits a list of gear ratios by creating one gear-number label and one NumericUpDown for each
 * entry of its GearRatioCollection, plus optional gear and ratio headings. All of these sit in a
 * single inner panel that is laid out in columns. Changes to the collection call
 * RefreshForCollectionChange, which rebuilds the controls when the count changes and then copies
 * each ratio into its up-down, clamped to the editor's range. User edits flow back through
 * UpDownControl_ValueChanged into the collection. Two flags stop this round trip from echoing: one
 * ignores ValueChanged while values are pushed in, and one skips the refresh while an edit is
 * pushed out. Layout properties re-run positioning only; properties that change how many headings
 * exist rebuild the controls first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Melnoza.Common.Helpers;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// A user control for editing the gear ratios setting of the engine
    /// </summary>
    public class GearRatioEditor : UserControl
    {
        /// <summary>
        /// Holds one entry per gear ratio, in collection order.
        /// </summary>
        private readonly List<Label> _gearNumberLabels = new List<Label>();
        private readonly List<NumericUpDown> _upDownControls = new List<NumericUpDown>();
        /// <summary>
        /// Holds one entry per heading column: none when headings are hidden, one when headings
        /// show only on the first column, otherwise ColumnCount.
        /// </summary>
        private readonly List<Label> _headingLabels = new List<Label>();
        private readonly List<Label> _ratioLabels = new List<Label>();

        /// <summary>
        /// Stays at least 1 because the setter rejects other values; layout divides by it.
        /// </summary>
        private int _columnCount = 1;

        /// <summary>
        /// Pixel spacings and offsets used by AssignPositionsToControls; each one is measured
        /// within a column.
        /// </summary>
        private int _gapBelowHeadings = 9;
        private int _verticalGapBetweenGears = 6;
        private int _interColumnGap = 24;
        private int _ratioHeadingX = 86;
        private int _upDownControlX = 86;
        private int _NumericUpDownWidth = 120;

        private bool _showHeadingsOnlyOnFirstColumn = true;

        /// <summary>
        /// While true, up-down value changes are not copied into the collection;
        /// GearRatioCollection.AddRange also sets it.
        /// </summary>
        private bool _ignoreUpDownValueChangeEvents;
        private string _gearHeadingText = "Gear";
        private string _ratioHeadingText = "Ratio";

        private decimal _maximumGearRatioValue = 20m;
        private decimal _minimumGearRatioValue;
        private NumberingDirection _numberingDirection;
        private decimal _gearRatioIncrement = 0.1m;
        private int _gearRatioDecimalPlaces = 3;
        /// <summary>
        /// True only while a user edit is being written into the collection, so the collection's
        /// change notification does not push the value back into the controls.
        /// </summary>
        private bool _areUpdatingValuesIfTheyFallOutsideARange;

        private bool _headingsVisible = true;
        private readonly GearRatioCollection _gearRatioCollection;

        private IContainer components;
        /// <summary>
        /// Parent of every generated control. Its ClientSize is set to the content size, so the
        /// AutoScroll of this control scrolls over the grid.
        /// </summary>
        private Panel _scrollTamingPanel;

        public GearRatioEditor()
        {
            InitializeComponent();

            // InitializeComponent places the panel at (50, 133); it is moved to the origin so the
            // layout starts at the top-left.
            _scrollTamingPanel.Location = new Point(0, 0);

            // Created after InitializeComponent because the collection calls back into this editor
            // and needs the panel to exist.
            _gearRatioCollection = new GearRatioCollection(this);

            // The collection is empty at this point, so no gear controls exist yet; the default
            // heading labels are created but hidden because there is no data.
            PositionControlsAndMakeSureCorrectNumberOfControlsExist();
        }

        [Localizable(true)]
        public int ColumnCount
        {
            get => _columnCount;

            set
            {
                // Zero or negative counts are ignored silently, which keeps the row count division
                // safe.
                if (value > 0)
                {
                    _columnCount = value;
                    PositionControlsAndMakeSureCorrectNumberOfControlsExist();
                }
            }
        }

        /// <summary>
        /// The designer serializes the collection's items rather than the property, and the getter
        /// always returns the same instance.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GearRatioCollection GearRatios => _gearRatioCollection;

        public int GapBelowHeadings
        {
            get => _gapBelowHeadings;

            set
            {
                // Spacing changes only move existing controls; it does not create or remove any.
                _gapBelowHeadings = value;
                AssignPositionsToControls();
            }
        }

        public int VerticalGapBetweenGears
        {
            get => _verticalGapBetweenGears;

            set
            {
                _verticalGapBetweenGears = value;
                AssignPositionsToControls();
            }
        }

        [Localizable(true)]
        public int InterColumnGap
        {
            get => _interColumnGap;

            set
            {
                _interColumnGap = value;
                AssignPositionsToControls();
            }
        }

        [Localizable(true)]
        public int NumericUpDownWidth
        {
            get => _NumericUpDownWidth;

            set
            {
                // Negative widths are ignored.
                if (value >= 0)
                {
                    _NumericUpDownWidth = value;
                    AssignPositionsToControls();
                }
            }
        }

        /// <returns>
        /// Whether the gear number and ratio headings will be visible above every column
        /// of the control, for multiple column layouts or whether the headings will
        /// only be displayed above the left hand column of a multiple column layout.
        /// </returns>
        public bool ShowHeadingsOnlyOnFirstColumn
        {
            get => _showHeadingsOnlyOnFirstColumn;

            set
            {
                _showHeadingsOnlyOnFirstColumn = value;
                // Showing headings on one column or on all of them changes how many heading labels
                // exist, so the controls are rebuilt, not just moved.
                PositionControlsAndMakeSureCorrectNumberOfControlsExist();
            }
        }

        [Localizable(true)]
        public string GearHeadingText
        {
            get => _gearHeadingText;

            set
            {
                // Existing heading labels are updated here; labels created later read the property
                // when they are made.
                _gearHeadingText = value;
                SetGearLabelTextFromCurrentHeadingTextAndGearNumber();
            }
        }

        [Localizable(true)]
        public string RatioHeadingText
        {
            get => _ratioHeadingText;

            set
            {
                _ratioHeadingText = value;
                SetRatioLabelTextFromCurrentHeadingTextAndGearNumber();
            }
        }

        public decimal MaximumGearRatioValue
        {
            get => _maximumGearRatioValue;

            set
            {
                // Applies to existing up-downs; ratios already in the collection are not changed,
                // only clamped when they are displayed.
                _maximumGearRatioValue = value;
                AssignMaximumToNumericUpDowns();
            }
        }

        public decimal MinimumGearRatioValue
        {
            get => _minimumGearRatioValue;

            set
            {
                _minimumGearRatioValue = value;
                AssignMinimumToNumericUpDowns();
            }
        }

        public decimal GearRatioIncrement
        {
            get => _gearRatioIncrement;

            set
            {
                _gearRatioIncrement = value;
                AssignIncrementToNumericUpDowns();
            }
        }

        public int GearRatioDecimalPlaces
        {
            get => _gearRatioDecimalPlaces;

            set
            {
                _gearRatioDecimalPlaces = value;
                AssignDecimalPlacesToUpDowns();
            }
        }

        [Localizable(true)]
        public int RatioHeadingX
        {
            get => _ratioHeadingX;

            set
            {
                if (value >= 0)
                {
                    _ratioHeadingX = value;
                    AssignPositionsToControls();
                }
            }
        }

        [Localizable(true)]
        public int NumericUpDownX
        {
            get => _upDownControlX;

            set
            {
                if (value >= 0)
                {
                    _upDownControlX = value;
                    AssignPositionsToControls();
                }
            }
        }

        /// <summary>
        /// Visiblity of the gear number and ratio headings above the editing areas
        /// </summary>
        public bool HeadingsVisible
        {
            get => _headingsVisible;

            set
            {
                _headingsVisible = value;
                PositionControlsAndMakeSureCorrectNumberOfControlsExist();
            }
        }

        public NumberingDirection NumberingDirection
        {
            get => _numberingDirection;

            set
            {
                _numberingDirection = value;
                AssignPositionsToControls();
            }
        }

        public bool IgnoreUpDownValueChangeEvents
        {
            get => _ignoreUpDownValueChangeEvents;

            set => _ignoreUpDownValueChangeEvents = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <param name="collectionChangedAction">
        /// The action taken on any changes to the collection of gear ratios
        /// </param>
        internal void RefreshForCollectionChange(NotifyCollectionChangedAction collectionChangedAction)
        {
            // The collection change came from an up-down edit, so the controls already show this
            // value and the refresh is skipped.
            if (_areUpdatingValuesIfTheyFallOutsideARange)
            {
                // The gear numbers and ratio headings and numbers are up to date,
                // so don't update them.
                return;
            }

            // Assigning up-down values below would otherwise raise ValueChanged and write each
            // value back into the collection.
            IgnoreUpDownValueChangeEvents = true;

            try
            {
                // Add, Remove and Reset can change the count, so controls are created or removed;
                // Replace and Move keep the count and only need their values refreshed.
                if (collectionChangedAction == NotifyCollectionChangedAction.Add
                    || collectionChangedAction == NotifyCollectionChangedAction.Remove
                    || collectionChangedAction == NotifyCollectionChangedAction.Reset)
                {
                    PositionControlsAndMakeSureCorrectNumberOfControlsExist();
                }

                UpdateRatioNumbersToMatchValuesInCollection();
            }
            finally
            {
                IgnoreUpDownValueChangeEvents = false;
            }
        }

        /// <summary>
        /// Trims from the end of the list, so surviving controls keep their index and their Tag;
        /// each removed control is disposed, which also takes it off the panel.
        /// </summary>
        private static void RemoveUnwantedExcessControls<T>(int requiredControlCount, List<T> controls) 
            where T : Control
        {
            while (requiredControlCount < controls.Count)
            {
                var indexOfControlToRemove = controls.Count - 1;
                var controlToRemove = controls[indexOfControlToRemove];
                controls.RemoveAt(indexOfControlToRemove);
                controlToRemove.Dispose();
            }
        }

        private void UpdateRatioNumbersToMatchValuesInCollection()
        {
            for (var i = 0; i < GearRatios.Count; i++)
            {
                // Guards against the collection holding more entries than there are up-downs.
                if (i < _upDownControls.Count)
                {
                    var ratio = GearRatios[i];
                    // The value is clamped first because NumericUpDown rejects out-of-range
                    // values. With a maximum of 20, a ratio of 25 shows as 20 while the collection
                    // keeps 25.
                    _upDownControls[i].Value = ForceValueWithinBoundsSpecifiedByGui(ratio);
                }
            }
        }

        private void PositionControlsAndMakeSureCorrectNumberOfControlsExist()
        {
            PositionControls();
            AssignPositionsToControls();
        }

        private void PositionControls()
        {
            // Gear labels and up-downs always match the collection count, and the heading lists
            // match the heading column count computed below.
            var requiredNumberOfControls = GearRatios.Count;
            MakeSureThereAreAtLeastEnoughGearNumberLabelsToDisplayAllTheGearRatios(
                requiredNumberOfControls);

            RemoveUnwantedExcessControls(requiredNumberOfControls, _gearNumberLabels);
            MakeSureThereAreAtLeastEnoughUpDownControlsToDisplayAllTheGearRatios(
                requiredNumberOfControls);

            RemoveUnwantedExcessControls(requiredNumberOfControls, _upDownControls);

            // For example, with ColumnCount 3 and headings on every column, three gear headings
            // and three ratio headings are kept; hiding the headings makes it zero.
            var columnCountThatWillBeStoredInEachHeadingControlTag =
                ShowHeadingsOnlyOnFirstColumn ? 1 : ColumnCount;

            columnCountThatWillBeStoredInEachHeadingControlTag =
                HeadingsVisible ? columnCountThatWillBeStoredInEachHeadingControlTag : 0;

            MakeSureThereAreAtLeastEnoughGearLabelsToLabelOtherHeadingLabels(
                columnCountThatWillBeStoredInEachHeadingControlTag);

            RemoveUnwantedExcessControls(columnCountThatWillBeStoredInEachHeadingControlTag, _headingLabels);
            MakeSureThereAreAtLeastEnoughRatioLabelsToLabelTheUpDownControls(
                columnCountThatWillBeStoredInEachHeadingControlTag);

            RemoveUnwantedExcessControls(columnCountThatWillBeStoredInEachHeadingControlTag, _ratioLabels);
        }

        private void AssignPositionsToControls()
        {
            var requiredNumberOfControls = GearRatios.Count;
            // Rounds up: 7 ratios in 3 columns gives 7 / 3 = 2 plus 1 for the remainder, so 3
            // rows.
            var numberOfRowsRequired =
                requiredNumberOfControls / ColumnCount
                + (requiredNumberOfControls % ColumnCount > 0 ? 1 : 0);

            var dataExists = requiredNumberOfControls > 0;

            // The distance between column starts. With the defaults it is 86 + 120 + 24 = 230
            // pixels, widened below if the ratio heading would run past the up-down.
            var columnGap = NumericUpDownX + NumericUpDownWidth + InterColumnGap;

            if (dataExists && _ratioLabels.Count > 0)
            {
                columnGap = Math.Max(columnGap, RatioHeadingX + _ratioLabels[0].Width + InterColumnGap);
            }

            var yPosition = 0;

            if (HeadingsVisible)
            {
                var gearAndRatioLabelsMaxHeight = 0;

                for (var i = 0; i < _headingLabels.Count; i++)
                {
                    var label = _headingLabels[i];
                    label.Location = new Point(columnGap * i, 0);

                    gearAndRatioLabelsMaxHeight = Math.Max(gearAndRatioLabelsMaxHeight, label.Height);

                    // Headings stay in place but are hidden while the collection is empty.
                    label.Visible = dataExists;
                }

                for (var i = 0; i < _ratioLabels.Count; i++)
                {
                    var label = _ratioLabels[i];
                    label.Location = new Point(columnGap * i + RatioHeadingX, 0);

                    gearAndRatioLabelsMaxHeight = Math.Max(gearAndRatioLabelsMaxHeight, label.Height);

                    label.Visible = dataExists;
                }

                // The gear and ratio headings height has been calculated.  Store this so that it
                // can be incorporated into vertical gear spacing calculations
                yPosition = gearAndRatioLabelsMaxHeight + GapBelowHeadings;
            }

            // Calculate Y spacing.
            var maxControlHeight = 0;

            foreach (var l in _gearNumberLabels)
            {
                maxControlHeight = Math.Max(maxControlHeight, l.Height);
            }

            foreach (var l in _upDownControls)
            {
                maxControlHeight = Math.Max(maxControlHeight, l.Height);
            }

            // Each row is as tall as the tallest label or up-down, plus the configured gap.
            var verticalGap = maxControlHeight + VerticalGapBetweenGears;

            for (var i = 0; i < _gearNumberLabels.Count; i++)
            {
                var gearNumberLabel = _gearNumberLabels[i];
                this.GetColumnAndRowFromLinearIndex(i, numberOfRowsRequired, out var row, out var column);

                var xPos = column * columnGap;
                var yPos = yPosition + verticalGap * row;
                // Centres a shorter control in its row: with a row height of 20 and a label height
                // of 13, the label moves down (20 - 13) / 2 = 3 pixels.
                var yAdjust = (maxControlHeight - gearNumberLabel.Height) / 2;

                gearNumberLabel.Location = new Point(xPos, yPos + yAdjust);
            }

            for (var i = 0; i < _upDownControls.Count; i++)
            {
                var upDownControl = _upDownControls[i];
                this.GetColumnAndRowFromLinearIndex(i, numberOfRowsRequired, out var row, out var column);

                var xPos = column * columnGap;
                var yPos = yPosition + verticalGap * row;
                var yAdjust = (maxControlHeight - upDownControl.Height) / 2;

                // The up-down sits NumericUpDownX pixels to the right of its gear number within
                // the column.
                upDownControl.Location = new Point(xPos + NumericUpDownX, yPos + yAdjust);
                upDownControl.Width = this.NumericUpDownWidth;
            }

            // The last column has no trailing gap: 3 columns at 230 pixels gives 690 - 24 = 666.
            var clientWidth = columnGap * ColumnCount - InterColumnGap;

            // For 3 rows with verticalGap 26 and maxControlHeight 20, the height is yPosition + 52
            // + 20; the last row adds only its control height, not the gap.
            var clientHeight = yPosition
                             + verticalGap * (numberOfRowsRequired - 1)
                             + (numberOfRowsRequired > 0 ? maxControlHeight : 0);

            _scrollTamingPanel.ClientSize = new Size(clientWidth, clientHeight);
        }

        /// <summary>
        /// Turns a collection index into a grid cell for the current numbering direction.
        /// </summary>
        private void GetColumnAndRowFromLinearIndex(int index, int numberOfRowsRequired, out int row, out int column)
        {
            switch (this.NumberingDirection)
            {
                case NumberingDirection.Down:
                    // Down fills each column from top to bottom: with 3 rows, index 5 goes to
                    // column 1, row 2.
                    column = index / numberOfRowsRequired;
                    row = index % numberOfRowsRequired;
                    break;

                default:
                    // Any other direction fills rows from left to right: with 3 columns, index 5
                    // goes to column 2, row 1.
                    column = index % ColumnCount;
                    row = index / ColumnCount;
                    break;
            }
        }

        private void MakeSureThereAreAtLeastEnoughGearNumberLabelsToDisplayAllTheGearRatios(int requiredLabelCount)
        {
            while (requiredLabelCount > _gearNumberLabels.Count)
            {
                // Gear numbers count from 1, so the label at list position n shows n + 1.
                var numberForThisLabel = _gearNumberLabels.Count + 1;

                Label label = new Label
                {
                    Name = "GearNumberLabel" + numberForThisLabel,
                    Text = numberForThisLabel.ToString(),
                    AutoSize = true,
                    Parent = _scrollTamingPanel,
                };

                _gearNumberLabels.Add(label);
            }
        }

        /// <summary>
        /// Create new NumericUpDown controls to make up the specified number if there aren't enough already
        /// </summary>
        /// <param name="requiredControlCount">the number of controls that are required</param>
        private void MakeSureThereAreAtLeastEnoughUpDownControlsToDisplayAllTheGearRatios(int requiredControlCount)
        {
            while (requiredControlCount > _upDownControls.Count)
            {
                var numberForThisControl = _upDownControls.Count + 1;

                // Tag holds the zero-based collection index that UpDownControl_ValueChanged writes
                // to. Value is set before the handler is attached, so creation never writes into
                // the collection.
                NumericUpDown upDown = new NumericUpDown
                {
                    Tag = _upDownControls.Count,
                    Name = "NumericUpDown" + numberForThisControl,
                    Minimum = _minimumGearRatioValue,
                    Maximum = _maximumGearRatioValue,
                    Increment = _gearRatioIncrement,
                    DecimalPlaces = _gearRatioDecimalPlaces,
                    ThousandsSeparator = false,
                    Value = _minimumGearRatioValue,
                    Parent = _scrollTamingPanel,
                };

                upDown.ValueChanged += UpDownControl_ValueChanged;
                upDown.KeyPress += UpDownControl_KeyPress;

                _upDownControls.Add(upDown);
            }
        }

        private void MakeSureThereAreAtLeastEnoughGearLabelsToLabelOtherHeadingLabels(int requiredLabelCount)
        {
            while (requiredLabelCount > _headingLabels.Count)
            {
                var numberForThisLabel = _headingLabels.Count + 1;

                Label label = new Label
                {
                    Name = "GearHeading" + numberForThisLabel,
                    Text = GearHeadingText,
                    AutoSize = true,
                    Parent = _scrollTamingPanel,
                };

                _headingLabels.Add(label);
            }
        }

        private void MakeSureThereAreAtLeastEnoughRatioLabelsToLabelTheUpDownControls(int requiredLabelCount)
        {
            while (requiredLabelCount > _ratioLabels.Count)
            {
                var numberForThisLabel = _ratioLabels.Count + 1;

                Label label = new Label
                {
                    Name = "RatioHeading" + numberForThisLabel,
                    Text = RatioHeadingText,
                    AutoSize = true,
                    Parent = _scrollTamingPanel,
                };

                _ratioLabels.Add(label);
            }
        }

        private void SetGearLabelTextFromCurrentHeadingTextAndGearNumber()
        {
            foreach (var label in _headingLabels)
            {
                label.Text = GearHeadingText;
            }
        }

        private void SetRatioLabelTextFromCurrentHeadingTextAndGearNumber()
        {
            foreach (var label in _ratioLabels)
            {
                label.Text = RatioHeadingText;
            }
        }

        private void AssignMinimumToNumericUpDowns()
        {
            foreach (var control in _upDownControls)
            {
                control.Minimum = _minimumGearRatioValue;
            }
        }

        private void AssignMaximumToNumericUpDowns()
        {
            foreach (var control in _upDownControls)
            {
                control.Maximum = _maximumGearRatioValue;
            }
        }

        private void AssignIncrementToNumericUpDowns()
        {
            foreach (var control in _upDownControls)
            {
                control.Increment = _gearRatioIncrement;
            }
        }

        private void AssignDecimalPlacesToUpDowns()
        {
            foreach (var control in _upDownControls)
            {
                control.DecimalPlaces = _gearRatioDecimalPlaces;
            }
        }

        private void UpDownControl_ValueChanged(object sender, EventArgs e)
        {
            if (IgnoreUpDownValueChangeEvents)
            {
                return;
            }

            if (sender is NumericUpDown control)
            {
                // The text is passed through
                // DecimalHelper.ReplaceGroupSeparatorWithDecimalSeparator before the value is
                // read.
                control.Text =
                    DecimalHelper.ReplaceGroupSeparatorWithDecimalSeparator(control.Text);

                int index;
                var tag = control.Tag;

                if (tag is int i)
                {
                    index = (int)tag;

                    // The tag can refer past the end if the collection has shrunk, so that write
                    // is skipped.
                    if (index < GearRatios.Count)
                    {
                        // The finally clears the flag even if the collection's change handlers
                        // throw, so later collection changes still refresh the controls.
                        _areUpdatingValuesIfTheyFallOutsideARange = true;

                        try
                        {
                            GearRatios[index] = control.Value;
                        }
                        finally
                        {
                            _areUpdatingValuesIfTheyFallOutsideARange = false;
                        }
                    }
                }
            }
        }

        private void UpDownControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Each key press is passed to DecimalHelper.ChangeGroupSeparatorToDecimalSeparator
            // before the up-down handles it.
            DecimalHelper.ChangeGroupSeparatorToDecimalSeparator(e);
        }

        private decimal ForceValueWithinBoundsSpecifiedByGui(decimal value)
        {
            // Clamps to [MinimumGearRatioValue, MaximumGearRatioValue]: with the defaults 0 and
            // 20, a value of -1 becomes 0 and 25 becomes 20.
            value = Math.Max(value, MinimumGearRatioValue);
            value = Math.Min(value, MaximumGearRatioValue);
            return value;
        }

        /// <summary>
        /// Creates only the inner panel; every gear and heading control is added at run time.
        /// AutoScroll on this control lets it scroll when the panel grows larger than it.
        /// </summary>
        private void InitializeComponent()
        {
            _scrollTamingPanel = new Panel();
            SuspendLayout();

            // _scrollTamingPanel
            _scrollTamingPanel.Location = new Point(50, 133);
            _scrollTamingPanel.Name = "ScrollTamingPanel";
            _scrollTamingPanel.Size = new Size(200, 100);
            _scrollTamingPanel.TabIndex = 0;

            // GearRatioEditor
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(_scrollTamingPanel);
            Name = "GearRatioEditor";
            Size = new Size(256, 384);
            ResumeLayout(false);
        }
    }
}
