/*
 * Lets the user manage custom OBD-II PIDs in a modal dialog with two grids: a library of PIDs and
 * a capturing list of PIDs that are in use. The constructor copies the handler's active commands
 * and PID library into two working lists. Buttons, drag and drop, and the add, edit, remove and
 * import dialogs change those lists, and each change ends in UpdateDataSource. UpdateDataSource
 * sorts and rebinds both grids, hides library rows that are in use, and sends the in-use list to
 * the handler straight away. Live values reach the capturing grid through the listener callbacks.
 * Dispose then either restores the active list captured at open (result No) or commits the edited
 * library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    /// <summary>
    /// Implements both listener interfaces so the handler can push VCI state changes and new PID
    /// values into this form. DoLoad registers the form with the handler, and Dispose calls
    /// RemoveVciStatusListener and RemoveEvents with it.
    /// </summary>
    public class ObdiiControllerPopUp : Form, IVciCommunicationHandlerListener, IVciStateMachineStateListener
    {
        #region Constants

        /// <summary>
        /// Name of the unbound column that holds live values in the capturing grid.
        /// UpdateDataSource re-adds it after every rebind, and NewPidValueReceived finds cells by
        /// this name.
        /// </summary>
        private const string LiveDataValueColunm = "CurrentValue";
        #endregion

        #region Fields

        /// <summary>
        /// Instance of the <see cref="VciCommunicationHandler"/> class which is used to communicate VCI to PC.
        /// </summary>
        private readonly VciCommunicationHandler _diagnosticDeviceDecoder;

        /// <summary>
        /// Current list of selected rows.
        /// </summary>
        private List<DataGridViewRow> _currentSelectedRows;

        /// <summary>
        /// DataGridView name where drag started.
        /// </summary>
        private string _dragSourceSender;

        /// <summary>
        /// Os the custom pi ds that are in the active list.
        /// </summary>
        private List<ObdiiBase<double>> _inUsePids;

        /// <summary>
        /// Custom PIDs that are in the library on this machine.
        /// </summary>
        private List<ObdiiBase<double>> _pidLibrary;

        /// <summary>
        /// Collection of all supported PIDs in active list.
        /// </summary>
        private ObdiiCommandList _supportedPidList;

        /// <summary>
        /// The mouse click start.
        /// </summary>
        private bool _isMouseClickStart;



        #region Data Capturing

        /// <summary>
        /// Value indicating whether list of captured PIDs has changed.
        /// </summary>
        private bool _capturingListChanged;



        #endregion
        #endregion

        #region Auto generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Cancel button.
        /// </summary>
        private Button btnCancel;

        /// <summary>
        /// Apply button.
        /// </summary>
        private Button btnApply;

        /// <summary>
        /// DataGridView for custom library.
        /// </summary>
        private DataGridView LibraryDataGrid;

        /// <summary>
        /// DataGridView for custom capturing.
        /// </summary>
        private DataGridView CapturingDataGridView;

        /// <summary>
        /// Main TableLayoutPanel.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Custom library TableLayoutPanel.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// Capturing TableLayoutPanel.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel4;

        /// <summary>
        /// Capturing label.
        /// </summary>
        private Label label2;

        /// <summary>
        /// Button to start capturing.
        /// </summary>
        private Button _startCapturingButton;

        /// <summary>
        /// Button to stop capturing.
        /// </summary>
        private Button _stopCapturingButton;

        /// <summary>
        /// TableLayoutPanel for capturing buttons.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel6;

        /// <summary>
        /// Add button.
        /// </summary>
        private Button AddButton;

        /// <summary>
        /// Edit button.
        /// </summary>
        private Button EditButton;

        /// <summary>
        /// Remove button.
        /// </summary>
        private Button RemoveButton;

        /// <summary>
        /// Table layout panel for add/edit/remove buttons.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel7;

        /// <summary>
        /// Import button.
        /// </summary>
        private Button _importButton;

        /// <summary>
        /// Export button.
        /// </summary>
        private Button _exportButton;

        /// <summary>
        /// TableLayoutPanel for Library and Captured lists.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel8;

        /// <summary>
        /// Control which hosts all PIDs tables.
        /// </summary>
        private Panel panel1;

        /// <summary>
        /// Tables layout panel for aligning content.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel9;

        /// <summary>
        /// Library label.
        /// </summary>
        private Label label1;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ObdiiControllerPopUp));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            btnCancel = new Button();
            btnApply = new Button();
            LibraryDataGrid = new DataGridView();
            CapturingDataGridView = new DataGridView();
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            tableLayoutPanel4 = new TableLayoutPanel();
            label2 = new Label();
            tableLayoutPanel6 = new TableLayoutPanel();
            _startCapturingButton = new Button();
            _stopCapturingButton = new Button();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel7 = new TableLayoutPanel();
            EditButton = new Button();
            RemoveButton = new Button();
            AddButton = new Button();
            _importButton = new Button();
            _exportButton = new Button();
            tableLayoutPanel8 = new TableLayoutPanel();
            panel1 = new Panel();
            tableLayoutPanel9 = new TableLayoutPanel();
            ((ISupportInitialize)LibraryDataGrid).BeginInit();
            ((ISupportInitialize)CapturingDataGridView).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanel6.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel7.SuspendLayout();
            tableLayoutPanel8.SuspendLayout();
            panel1.SuspendLayout();
            tableLayoutPanel9.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += OnCancelClicked;
            // 
            // btnApply
            // 
            resources.ApplyResources(btnApply, "btnApply");
            btnApply.Name = "btnApply";
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += OnApplyClicked;
            // 
            // LibraryDataGrid
            // 
            LibraryDataGrid.AllowDrop = true;
            LibraryDataGrid.AllowUserToAddRows = false;
            LibraryDataGrid.AllowUserToDeleteRows = false;
            LibraryDataGrid.AllowUserToResizeRows = false;
            LibraryDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            LibraryDataGrid.BackgroundColor = Color.White;
            LibraryDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            LibraryDataGrid.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(LibraryDataGrid, "LibraryDataGrid");
            LibraryDataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            LibraryDataGrid.EnableHeadersVisualStyles = false;
            LibraryDataGrid.Name = "LibraryDataGrid";
            LibraryDataGrid.ReadOnly = true;
            LibraryDataGrid.RowHeadersVisible = false;
            LibraryDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            LibraryDataGrid.TabStop = false;
            LibraryDataGrid.CellMouseDoubleClick += OnMouseClickedOnDataGridCell;
            LibraryDataGrid.SelectionChanged += OnSelectionChanged;
            LibraryDataGrid.DragDrop += OnDragDrop;
            LibraryDataGrid.DragEnter += OnDragEnter;
            LibraryDataGrid.DragOver += OnDragOver;
            LibraryDataGrid.MouseDown += OnMouseDown;
            LibraryDataGrid.MouseMove += OnMouseMove;
            LibraryDataGrid.MouseUp += OnMouseUp;
            // 
            // CapturingDataGridView
            // 
            CapturingDataGridView.AllowDrop = true;
            CapturingDataGridView.AllowUserToAddRows = false;
            CapturingDataGridView.AllowUserToDeleteRows = false;
            CapturingDataGridView.AllowUserToResizeRows = false;
            CapturingDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            CapturingDataGridView.BackgroundColor = Color.White;
            CapturingDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            CapturingDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(CapturingDataGridView, "CapturingDataGridView");
            CapturingDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            CapturingDataGridView.EnableHeadersVisualStyles = false;
            CapturingDataGridView.Name = "CapturingDataGridView";
            CapturingDataGridView.ReadOnly = true;
            CapturingDataGridView.RowHeadersVisible = false;
            CapturingDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            CapturingDataGridView.TabStop = false;
            CapturingDataGridView.CellMouseDoubleClick += OnMouseClickedOnDataGridCell;
            CapturingDataGridView.CellPainting += OnPidInLibraryCellPaint;
            CapturingDataGridView.SelectionChanged += OnSelectionChanged;
            CapturingDataGridView.DragDrop += OnDragDrop;
            CapturingDataGridView.DragEnter += OnDragEnter;
            CapturingDataGridView.DragOver += OnDragOver;
            CapturingDataGridView.MouseDown += OnMouseDown;
            CapturingDataGridView.MouseMove += OnMouseMove;
            CapturingDataGridView.MouseUp += OnMouseUp;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(CapturingDataGridView, 0, 3);
            tableLayoutPanel1.Controls.Add(LibraryDataGrid, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel4, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(tableLayoutPanel4, "tableLayoutPanel4");
            tableLayoutPanel4.Controls.Add(label2, 0, 0);
            tableLayoutPanel4.Controls.Add(tableLayoutPanel6, 1, 0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(tableLayoutPanel6, "tableLayoutPanel6");
            tableLayoutPanel6.Controls.Add(_startCapturingButton, 0, 0);
            tableLayoutPanel6.Controls.Add(_stopCapturingButton, 1, 0);
            tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // _startCapturingButton
            // 
            resources.ApplyResources(_startCapturingButton, "_startCapturingButton");
            _startCapturingButton.Image = Resources.GreenDownIcon;
            _startCapturingButton.Name = "_startCapturingButton";
            _startCapturingButton.UseVisualStyleBackColor = true;
            _startCapturingButton.Click += DoStartCapturing;
            // 
            // _stopCapturingButton
            // 
            resources.ApplyResources(_stopCapturingButton, "_stopCapturingButton");
            _stopCapturingButton.Image = Resources.RedUpIcon;
            _stopCapturingButton.Name = "_stopCapturingButton";
            _stopCapturingButton.UseVisualStyleBackColor = true;
            _stopCapturingButton.Click += DoStopCapturing;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(btnApply, 0, 0);
            tableLayoutPanel2.Controls.Add(btnCancel, 0, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(tableLayoutPanel7, "tableLayoutPanel7");
            tableLayoutPanel7.Controls.Add(EditButton, 0, 2);
            tableLayoutPanel7.Controls.Add(RemoveButton, 0, 1);
            tableLayoutPanel7.Controls.Add(AddButton, 0, 0);
            tableLayoutPanel7.Controls.Add(_importButton, 0, 4);
            tableLayoutPanel7.Controls.Add(_exportButton, 0, 5);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // EditButton
            // 
            resources.ApplyResources(EditButton, "EditButton");
            EditButton.Name = "EditButton";
            EditButton.UseVisualStyleBackColor = true;
            EditButton.Click += OnEditClicked;
            // 
            // RemoveButton
            // 
            resources.ApplyResources(RemoveButton, "RemoveButton");
            RemoveButton.Name = "RemoveButton";
            RemoveButton.UseVisualStyleBackColor = true;
            RemoveButton.Click += DoRemove;
            // 
            // AddButton
            // 
            resources.ApplyResources(AddButton, "AddButton");
            AddButton.Name = "AddButton";
            AddButton.UseVisualStyleBackColor = true;
            AddButton.Click += OnAddClicked;
            // 
            // _importButton
            // 
            resources.ApplyResources(_importButton, "_importButton");
            _importButton.Name = "_importButton";
            _importButton.UseVisualStyleBackColor = true;
            _importButton.Click += OnImportClicked;
            // 
            // _exportButton
            // 
            resources.ApplyResources(_exportButton, "_exportButton");
            _exportButton.Name = "_exportButton";
            _exportButton.UseVisualStyleBackColor = true;
            _exportButton.Click += OnExportClicked;
            // 
            // tableLayoutPanel8
            // 
            resources.ApplyResources(tableLayoutPanel8, "tableLayoutPanel8");
            tableLayoutPanel8.Controls.Add(panel1, 0, 0);
            tableLayoutPanel8.Controls.Add(tableLayoutPanel9, 1, 0);
            tableLayoutPanel8.Name = "tableLayoutPanel8";
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = Color.White;
            panel1.BorderStyle = BorderStyle.Fixed3D;
            panel1.Controls.Add(tableLayoutPanel1);
            panel1.Name = "panel1";
            // 
            // tableLayoutPanel9
            // 
            resources.ApplyResources(tableLayoutPanel9, "tableLayoutPanel9");
            tableLayoutPanel9.Controls.Add(tableLayoutPanel2, 0, 1);
            tableLayoutPanel9.Controls.Add(tableLayoutPanel7, 0, 0);
            tableLayoutPanel9.Name = "tableLayoutPanel9";
            // 
            // ObdiiControllerPopUp
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel8);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ObdiiControllerPopUp";
            ShowInTaskbar = false;
            FormClosing += OnFormClosing;
            Load += DoLoad;
            ((ISupportInitialize)LibraryDataGrid).EndInit();
            ((ISupportInitialize)CapturingDataGridView).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanel6.ResumeLayout(false);
            tableLayoutPanel6.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel7.ResumeLayout(false);
            tableLayoutPanel7.PerformLayout();
            tableLayoutPanel8.ResumeLayout(false);
            tableLayoutPanel8.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            tableLayoutPanel9.ResumeLayout(false);
            tableLayoutPanel9.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObdiiControllerPopUp"/> class.
        /// </summary>
        /// <param name="diagnosticDeviceDecoder">Instance of the <see cref="VciCommunicationHandler"/>.</param>
        public ObdiiControllerPopUp(VciCommunicationHandler diagnosticDeviceDecoder)
        {
            // Creates the controls and wires the event handlers. Both grids stay empty until
            // DoLoad calls UpdateDataSource.
            InitializeComponent();

            // CenterParent takes effect when the dialog is shown with an owner.
            StartPosition = FormStartPosition.CenterParent;
            // The handler must be stored before InitialiseLists reads the active list and the
            // library from it.
            _diagnosticDeviceDecoder = diagnosticDeviceDecoder;

            // Fills the working lists here, but the grids are bound only when the form loads.
            InitialiseLists();
        }
        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether capturing PIDs changed.
        /// </summary>
        public bool CapturingListChanged
        {
            // Only CapturingListUpdated sets this value; nothing else in this class changes it.
            get { return _capturingListChanged; }

            private set { _capturingListChanged = value; }
        }

        /// <summary>
        ///     Gets currently selected custom rows in get library grid.
        /// </summary>
        private DataGridViewRow[] CustomLibraryDataGridViewSelectedRows
            => LibraryDataGrid.SelectedRows.Cast<DataGridViewRow>().Where(dgvr => dgvr.Visible).ToArray();

        /// <summary>
        ///     Gets currently selected custom rows in capturing grid.
        /// </summary>
        private DataGridViewRow[] CustomLibraryDataGridViewRows
            => CapturingDataGridView.SelectedRows.Cast<DataGridViewRow>().Where(dgvr => dgvr.Visible).ToArray();

        #endregion

        #region Public method

        /// <summary>
        ///     Closes the form if called in a yes no dialog. It will result in a no response.
        /// </summary>
        public void Cancel()
        {
            // Setting DialogResult closes a modal form. A No result makes Dispose restore the
            // active list captured at open and skip saving the library.
            DialogResult = DialogResult.No;
        }

        #endregion

        #region Private method

        /// <summary>
        ///     Initialises the lists of available and active items.
        /// </summary>
        private void InitialiseLists()
        {
            // _supportedPidList holds the handler's active commands as they were when the dialog
            // opened. It is assigned only here, so Dispose, OnFormClosing and CapturingListUpdated
            // all compare the edited list against this snapshot.
            _supportedPidList = _diagnosticDeviceDecoder.GetActiveObdiiCommands();
            // _inUsePids is a separate List that the UI edits. Enumerable.Cast throws
            // InvalidCastException if any active command is not an ObdiiBase<double>.
            _inUsePids = _supportedPidList.Cast<ObdiiBase<double>>().ToList();
            // The library is copied into its own List in the same way. Edits go to this copy and
            // reach the handler only through SetPidLibrary in Dispose.
            _pidLibrary = _diagnosticDeviceDecoder.GetPidLibrary().Cast<ObdiiBase<double>>().ToList();
        }

        #endregion

        #region Events controls registration

        /// <summary>
        ///     Occurs during appearance of the dialog.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void DoLoad(object sender, EventArgs e)
        {
            // The grids are bound before the listeners are added. A value that arrives afterwards
            // therefore finds the rows and the CurrentValue column already in place.
            UpdateDataSource();
            _diagnosticDeviceDecoder.AddObdiiListener(this);
            _diagnosticDeviceDecoder.AddVciStatusListener(this);

            // Only the export button depends on the lists at this point. It is enabled when the
            // library grid has at least one visible row.
            UpdateButtonsStates();
        }

        /// <summary>
        ///     Invoked when VCI's state has changed.
        /// </summary>
        /// <param name="newState">New state of VCI state machine.</param>
        public void VciStateMachineStateChanged(VciStateMachineState newState)
        {
            // Only the Disconnecting and Deinitializing states act here. Rebinding resets every
            // CurrentValue cell to null with the generic error text, which clears the last live
            // readings. All other states are ignored.
            switch (newState)
            {
                case VciStateMachineState.Disconnecting:
                case VciStateMachineState.Deinitializing:
                    UpdateDataSource();
                    break;
            }
        }

        /// <summary>
        /// Indicates change in capturing list.
        /// </summary>
        public void CapturingListUpdated()
        {
            // Sorts both sequences by Pid and compares them element by element, so the order of
            // the PIDs does not matter. For example, an original list {0x0C, 0x0D} and an in-use
            // list {0x0D, 0x0C} give false here, which means unchanged.
            CapturingListChanged =
                !_supportedPidList.OrderBy(s => s.Pid).SequenceEqual(_inUsePids.OrderBy(l => l.Pid));
        }
        #endregion

        #region Events created by us
        /// <summary>
        ///     Occurs when form is being disposed off.
        /// </summary>
        /// <param name="disposing">Value indicating the disposing state.</param>
        protected override void Dispose(bool disposing)
        {
            // A No result comes from the Cancel button, from Cancel(), or from answering No to the
            // closing prompt. It puts back the list captured at open, undoing each
            // SetActiveCommandList that UpdateDataSource made during editing. Library edits are
            // dropped because SetPidLibrary is not called.
            if (DialogResult == DialogResult.No)
            {
                _diagnosticDeviceDecoder?.SetActiveCommandList(_supportedPidList);
            }
            else
            {
                // Any result other than No commits the edited library to the handler as a new
                // ObdiiCommandList built from the working list.
                var offt = new ObdiiCommandList();
                offt.AddRange(_pidLibrary);
                _diagnosticDeviceDecoder?.SetPidLibrary(offt);

                // ResetVisibility is called only when the Pid-sorted in-use list differs from the
                // list captured at open. A change that only reorders PIDs does not trigger it.
                if (!_supportedPidList.OrderBy(s => s.Pid).SequenceEqual(_inUsePids.OrderBy(l => l.Pid)))
                {
                    _diagnosticDeviceDecoder?.ResetVisibility();
                }
            }
            // The listeners are removed on both branches, whatever the dialog result was.
            _diagnosticDeviceDecoder?.RemoveVciStatusListener(this);

            _diagnosticDeviceDecoder?.RemoveEvents(this);

            // Standard designer disposal of components, followed by the base class dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events Methods

        /// <summary>
        ///     Acceps the selected custom PID list.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnApplyClicked(object sender, EventArgs e)
        {
            // A Yes result makes Dispose commit the library. The active list has already been
            // pushed to the handler during editing.
            DialogResult = DialogResult.Yes;
        }

        /// <summary>
        ///     Clears selection on DataGridView.
        /// </summary>
        /// <param name="grid">DataGridView to clear selection for.</param>
        private void ClearGridSelection(DataGridView grid)
        {
            // The handler is detached while the other grid is cleared. Otherwise clearing would
            // re-enter OnSelectionChanged with the other grid as sender, replace
            // _currentSelectedRows with its empty selection and reset the buttons for the wrong
            // grid.
            grid.SelectionChanged -= OnSelectionChanged;
            grid.ClearSelection();
            grid.SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        ///     Event raised on selection change in any of the data grids.
        ///     Needs to be triggered programmatically as well to impact other controls state.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // OnMouseUp also calls this method directly with a grid as sender, so a non-grid
            // sender simply returns.
            var dataGrid = sender as DataGridView;
            if (dataGrid == null)
            {
                return;
            }

            // While a press that began on an already selected row is in progress, the rows
            // captured before the press are kept. A drag then carries the selection that existed
            // when the press started.
            if (!_isMouseClickStart)
            {
                _currentSelectedRows = dataGrid.SelectedRows.Cast<DataGridViewRow>().Where(r => r.Visible).ToList();
            }

            // The value is true only if at least one visible selected row is bound to an
            // ObdiiCustom. A selection made up only of built-in PIDs leaves Start, Stop, Remove,
            // Export and Edit disabled.
            var rowsSelected = _currentSelectedRows.Count > 0 && _currentSelectedRows.Any(r => r.DataBoundItem is ObdiiCustom);

            // Grids are told apart by Name; any sender other than the capturing grid is treated as
            // the library.
            var selectedTableIsCustom = dataGrid.Name == CapturingDataGridView.Name;
            if (selectedTableIsCustom)
            {
                ClearGridSelection(LibraryDataGrid);

                // With rows selected in the capturing grid only Stop can apply, and in the library
                // grid only Start can apply.
                _stopCapturingButton.Enabled = rowsSelected;
                _startCapturingButton.Enabled = false;
            }
            else
            {
                ClearGridSelection(CapturingDataGridView);

                _startCapturingButton.Enabled = rowsSelected;
                _stopCapturingButton.Enabled = false;
            }

            // Export applies only to the library grid. Edit needs exactly one selected row that is
            // also custom.
            _exportButton.Enabled = !selectedTableIsCustom & rowsSelected;
            RemoveButton.Enabled = rowsSelected;
            EditButton.Enabled = _currentSelectedRows.Count == 1 & rowsSelected;
        }

        /// <summary>
        ///     Adds selected library PIDs to the capturing list.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void DoStartCapturing(object sender, EventArgs e)
        {
            // Reads the visible selected rows of the library grid afresh instead of using
            // _currentSelectedRows.
            var selectedRows = CustomLibraryDataGridViewSelectedRows;
            if (selectedRows.Length == 0)
            {
                return;
            }

            StartCapturing(selectedRows);
            UpdateButtonsStates();
        }
        /// <summary>
        /// Appends the custom items of the given rows to _inUsePids and then rebinds. The library
        /// grid hides rows that are already in use, so its visible selection holds only PIDs that
        /// are not yet capturing.
        /// </summary>
        private void StartCapturing(IEnumerable<DataGridViewRow> selectedRows)
        {
            // Rows not bound to an ObdiiCustom are skipped. The order by index matters only until
            // UpdateDataSource sorts the list again by Pid.
            foreach (var customRow in selectedRows.OrderBy(r => r.Index).Select(point => point.DataBoundItem as ObdiiCustom).Where(c => c != null))
            {
                _inUsePids.Add(customRow);
            }

            UpdateDataSource();
        }
        /// <summary>
        ///     Removes selected PIDs from the capturing list.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void DoStopCapturing(object sender, EventArgs e)
        {
            // Reads the visible selected rows of the capturing grid.
            var selectedRows = CustomLibraryDataGridViewRows;
            if (selectedRows.Length == 0)
            {
                return;
            }

            StopCapturing(selectedRows);
            UpdateButtonsStates();
        }

        /// <summary>
        /// Removes custom PIDs from the in-use list; rows whose item is not an ObdiiCustom are left
        /// alone. List.Remove drops the first element that is equal to the item. After the loop,
        /// the grids are rebound and the new active list is pushed.
        /// </summary>
        private void StopCapturing(IEnumerable<DataGridViewRow> dataGridViewRows)
        {
            foreach (var row in dataGridViewRows.OrderByDescending(r => r.Index))
            {
                var customRow = row.DataBoundItem as ObdiiCustom;
                if (customRow != null)
                {
                    _inUsePids.Remove(customRow);
                }
            }

            UpdateDataSource();
        }

        /// <summary>
        ///     Deletes selected PID from table.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void DoRemove(object sender, EventArgs e)
        {
            // Only one grid can hold a selection at a time, because selecting in one grid clears
            // the other through ClearGridSelection. That decides which branch runs.
            var customSelectedRows = CustomLibraryDataGridViewRows;
            var selectedRows = CustomLibraryDataGridViewSelectedRows;
            if (customSelectedRows.Length != 0)
            {
                // When the selection is in the capturing grid, the PIDs are removed from the
                // library and also from the in-use list, so a deleted PID does not stay active.
                DeleteFromPidLibrary(customSelectedRows);
                StopCapturing(customSelectedRows);
            }
            else
            {
                // When the selection is in the library grid, those PIDs are not in use, since
                // in-use rows are hidden there. Removing them from the library and rebinding is
                // therefore enough.
                DeleteFromPidLibrary(selectedRows);
                UpdateDataSource();
            }
            UpdateButtonsStates();
        }

        /// <summary>
        /// Changes only _pidLibrary; callers rebind afterwards. Rows whose item is not an
        /// ObdiiCustom produce null from the as-cast and are not removed.
        /// </summary>
        private void DeleteFromPidLibrary(IEnumerable<DataGridViewRow> selectedRows)
        {
            foreach (var toRemove in selectedRows.OrderByDescending(r => r.Index).Select(item => item.DataBoundItem as ObdiiCustom).NotNull())
            {
                _pidLibrary.Remove(toRemove);
            }
        }

        /// <summary>
        ///     Raised when mouse button is triggered in any of DataGridViews.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A left press records which grid it started in and arms a drag only when it lands on
            // a row that is already selected.
            if (e.Button == MouseButtons.Left)
            {
                DataGridView f = sender as DataGridView;
                if (f != null)
                {
                    _dragSourceSender = f.Name;
                    var hit = f.HitTest(e.X, e.Y);
                    // HitTest returns RowIndex -1 over headers and empty space, so presses there
                    // never arm a drag.
                    _isMouseClickStart = hit.RowIndex >= 0 && f.Rows[hit.RowIndex].Selected;
                }
            }
        }

        /// <summary>
        ///     Indicates that mouse move is performed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a drag when the left button is held and the press armed it. DoDragDrop blocks
            // until the drop or cancel finishes.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (_isMouseClickStart && _currentSelectedRows != null)
                {
                    var dataGridView = sender as DataGridView;
                    dataGridView?.DoDragDrop(_currentSelectedRows, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        ///     Indicates that drag enter is done.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Every drag is accepted as Copy. OnDragDrop ignores the data carried by the drag and
            // acts on _currentSelectedRows.
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        ///     Indicated that drag drop is performed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // A drop onto the grid where the drag began does nothing. Only a drop onto the other
            // grid starts or stops capturing.
            DataGridView f = sender as DataGridView;
            if (f != null)
            {
                if (_dragSourceSender != f.Name)
                {
                    // A drop onto the capturing grid means the rows came from the library. Any
                    // other drop target is the library, so the rows came from the capturing grid.
                    if (f.Name == CapturingDataGridView.Name)
                    {
                        StartCapturing(_currentSelectedRows);
                    }
                    else
                    {
                        StopCapturing(_currentSelectedRows);
                    }

                    UpdateButtonsStates();
                }
            }
        }

        /// <summary>
        ///     Indicates that drag over is performed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Keeps the Copy effect while the pointer moves over the grid, matching OnDragEnter.
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        ///     Occurs when Import button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnImportClicked(object sender, EventArgs e)
        {
            // The importer receives the working lists themselves, not copies. The grids are
            // rebound only when the import was not cancelled.
            ObdiiPidDataImporter importer = new ObdiiPidDataImporter(_pidLibrary, _inUsePids);
            bool cancelled;
            importer.Import(out cancelled);
            if (!cancelled)
            {
                UpdateDataSource();
            }
            UpdateButtonsStates();
        }

        /// <summary>
        ///     Updates buttons states based on PIDs present in libraries.
        /// </summary>
        private void UpdateButtonsStates()
        {
            // Sets only the export button. Start, Stop, Edit and Remove are set in
            // OnSelectionChanged.
            _exportButton.Enabled = LibraryDataGrid.Rows.Cast<DataGridViewRow>().Any(dgvr => dgvr.Visible);
        }

        /// <summary>
        ///     Occurs when Export button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnExportClicked(object sender, EventArgs e)
        {
            //all pids currently shown that are custom pids
            ObdiiCustom[] allPids = LibraryDataGrid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.DataBoundItem as ObdiiCustom).Where(c => c != null).ToArray();

            //selected custom pids
            ObdiiCustom[] selectedPids = LibraryDataGrid.Rows.Cast<DataGridViewRow>().Where(r =>r.Visible 
                                                                                              && r.Selected).Select(r => r.DataBoundItem as ObdiiCustom).Where(c => c != null).ToArray();

            //if none - error
            if(allPids.Length == 0 )
            {
                // No visible custom PID exists in the library, so there is nothing to export and
                // the method returns after the message.
                _ = MessageBox.Show(Resources.ExportNoPidsMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Exporting all is the default. It applies without asking when every visible custom
            // PID is selected.
            PidExportSelection armedPidExportSelection = PidExportSelection.AllPids;
            //count Selected and show form if selecteditems < entire list
            if(allPids.Length > selectedPids.Length)
            {
                // Asks only when some visible custom PID is unselected. For example, with 5
                // visible and 2 selected the form is shown with 2; with 5 visible and 0 selected
                // it is shown with 0. Any answer other than OK ends the export.
                if (ExportSelectedPidsOrAllPidsForm.ShowDialog(selectedPids.Length, out armedPidExportSelection) != DialogResult.OK)
                {
                    return;
                }
            }
            // Picks the array that matches the answer; the export is written only after the save
            // dialog returns OK.
            var pidsToExport = armedPidExportSelection == PidExportSelection.AllPids ? allPids : selectedPids;
            string filename;
            if (ShowFileSaveDialog(out filename) == DialogResult.OK)
            {
                SaveToFile(filename, pidsToExport);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The save dialog has already asked before an
        /// overwrite.
        /// </summary>
        private static void SaveToFile(string filename, ObdiiCustom[] pidsToExport)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveToStream(fileStream, pidsToExport);
            }
        }

        /// <summary>
        /// Wraps the PidLibrary element written by SaveAsXml in one root element. Disposing the
        /// writer ends the document before the file stream is closed.
        /// </summary>
        private static void SaveToStream(Stream fileStream, ObdiiCustom[] pidsToExport)
        {
            using (XmlWriter xmlWriter = XmlWriter.Create(fileStream))
            {
                xmlWriter.WriteStartElement("ExportedObdiiPidConfigurationData");
                WritePidsToXml(xmlWriter, pidsToExport);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Copies the selected PIDs into a new ObdiiCommandList so they can be written with the
        /// Library property set.
        /// </summary>
        private static void WritePidsToXml(XmlWriter xmlWriter, IEnumerable<ObdiiCustom> pidsToExport)
        {
            var pidlibrary = new ObdiiCommandList();
            pidlibrary.AddRange(pidsToExport);
            pidlibrary.SaveAsXml(xmlWriter, "PidLibrary", ObdiiPropertySet.Library);
        }

        /// <summary>
        /// FileName is read even when the dialog is cancelled, so callers must check for OK before
        /// using it.
        /// </summary>
        private static DialogResult ShowFileSaveDialog(out string fileName)
        {
            using (var SFD = new SaveFileDialog()
            {
                AddExtension = true,
                AutoUpgradeEnabled = true,
                CheckFileExists = false,
                CheckPathExists = true,
                CreatePrompt = false,
                DefaultExt = "pdpid",
                DereferenceLinks = true,
                Filter = Resources.ImportExportDialogFilter,
                OverwritePrompt = true,
                ValidateNames = true,
                Title = Resources.ExportPidDialogTitle
            })
            {
                // The default extension is added when the user types a name without one.
                DialogResult response = SFD.ShowDialog();
                fileName = SFD.FileName;
                return response;
            }
        }

        #endregion

        #region Events implementations

        /// <summary>
        ///     Occurs when user clicks on add custom PIDs.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnAddClicked(object sender, EventArgs e)
        {
            // A new PID goes into the library only, through the AddPid callback; it does not start
            // capturing. The behaviour object gets the working lists.
            ObdPidLibrary.AddEditPid aep = new ObdPidLibrary.AddEditPid(new AddBehaviour(_pidLibrary, _inUsePids), _diagnosticDeviceDecoder);
            aep.AddPid += AddPid;
            aep.ShowDialog(this);
            UpdateButtonsStates();
        }

        /// <summary>
        ///     Occurs when we need to edit selected custom PID.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnEditClicked(object sender, EventArgs e)
        {
            // _currentSelectedRows is null after a double-click on a header, and it may come from
            // either grid.
            if (_currentSelectedRows == null)
            {
                return;
            }

            var first = _currentSelectedRows.FirstOrDefault();
            if (first == null)
            {
                return;
            }

            var item = first.DataBoundItem;

            var oldPid = item as ObdiiCustom;
            if (oldPid == null)
            {
                return;
            }

            // The local function below captures oldPid, so each dialog replaces exactly the PID
            // that was selected when it opened.
            ObdPidLibrary.AddEditPid aep = new ObdPidLibrary.AddEditPid(new EditBehaviour(oldPid, _pidLibrary, _inUsePids), _diagnosticDeviceDecoder);

            void EditPid(ObdiiCustom replacingPid)
            {
                // The active status is read before the old PID is removed. The replacement takes
                // the old PID's place in the in-use list only if the old one was capturing.
                bool wasActive = _inUsePids.Contains(oldPid);

                _pidLibrary.Remove(oldPid);
                _pidLibrary.Add(replacingPid);
                if (wasActive)
                {
                    _inUsePids.Remove(oldPid);
                    _inUsePids.Add(replacingPid);
                }

                // The replacement is appended at the end, but rebinding sorts by Pid, so its grid
                // position follows its Pid.
                UpdateDataSource();
            }

            aep.AddPid += EditPid;
            aep.ShowDialog(this);
        }

        /// <summary>
        ///     Occurs when user is closing the form through X.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing with the form's X button leaves DialogResult as Cancel on a modal form. Only
            // then is the user asked; the Apply and Cancel buttons have already set Yes or No.
            var answer = DialogResult;
            if (_pidLibrary != null)
            {
                if (_inUsePids != null)
                {
                    // _pidLibrary and _inUsePids are sorted by Pid on every rebind. That lets them
                    // be compared element by element with the handler's library and the original
                    // active list, both sorted by Pid.
                    if (!_pidLibrary.SequenceEqual(_diagnosticDeviceDecoder.GetPidLibrary().Cast<ObdiiBase<double>>().OrderBy(s => s.Pid)) ||
                        !_inUsePids.SequenceEqual(_supportedPidList.OrderBy(s => s.Pid)))
                    {
                        if (DialogResult == DialogResult.Cancel)
                        {
                            // The Yes, No or Cancel answer becomes the dialog result that Dispose
                            // acts on. Yes saves the library and No restores the original active
                            // list.
                            answer = MessageBox.Show(MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_ObdiiControllerPopUp_FormClosing_Want_to_sve_your_changes_to_the_custom_PIDs_,
                                MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_ObdiiControllerPopUp_FormClosing_Uncommited_Changes,
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            // Cancel keeps the dialog open, and no list is changed.
                            e.Cancel = answer == DialogResult.Cancel;
                        }
                    }
                }
            }

            // The answer is written back in every case. When nothing changed, the existing result
            // is kept.
            DialogResult = answer;
        }

        /// <summary>
        ///     Occurs when cancel button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }

        /// <summary>
        ///     Updates DataSource.
        /// </summary>
        private void UpdateDataSource()
        {
            // VCI callbacks may arrive on another thread, so the update is posted to the UI thread
            // and runs later, not before this call returns.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateDataSource));
            }
            else
            {
                // Sorting by Pid keeps the rows of the capturing grid in the same order as
                // _inUsePids. NewPidValueReceived relies on this when it uses IndexOf as a row
                // index.
                _pidLibrary = _pidLibrary.OrderBy(pid => pid.Pid).ToList();
                _inUsePids = _inUsePids.OrderBy(p => p.Pid).ToList();

                UpdateDataGrid(LibraryDataGrid, _pidLibrary);
                UpdateDataGrid(CapturingDataGridView, _inUsePids);

                foreach (var column in LibraryDataGrid.Columns.Cast<DataGridViewColumn>().Select(dgvc => dgvc.Name)
                )
                {
                    switch (column)
                    {
                        case "Pid":
                            LibraryDataGrid.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Pid;
                            // X02 shows an integral Pid as at least two uppercase hex digits; for
                            // example, 12 is shown as 0C.
                            LibraryDataGrid.Columns[column].DefaultCellStyle.Format = @"X02";
                            CapturingDataGridView.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Pid;
                            CapturingDataGridView.Columns[column].DefaultCellStyle.Format = @"X02";
                            break;
                        case "Name":
                            LibraryDataGrid.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Description;
                            CapturingDataGridView.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Description;
                            break;
                        case "Units":
                            LibraryDataGrid.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Units;
                            // Units is hidden in the capturing grid, where the live value column
                            // shows the value together with its units.
                            CapturingDataGridView.Columns[column].Visible = false;
                            break;
                        case "Formula":
                            LibraryDataGrid.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Formula;
                            CapturingDataGridView.Columns[column].HeaderText = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Formula;
                            break;
                        // Any other bound property is hidden in both grids.
                        default:
                            LibraryDataGrid.Columns[column].Visible = false;
                            CapturingDataGridView.Columns[column].Visible = false;
                            break;
                    }
                }

                // Collects library rows whose item is in _inUsePids, compared with Contains, so
                // each PID shows in exactly one grid.
                var toHide = LibraryDataGrid.Rows.Cast<DataGridViewRow>().Select(r => new { LibraryRow = r, ObdII = r.DataBoundItem as ObdiiBase<double> }).Where(s => s.ObdII != null && _inUsePids.Contains(s.ObdII)).Select(r => r.LibraryRow).ToList();
                // A DataGridView throws if the row that is current in its CurrencyManager is
                // hidden, so binding is suspended while the rows are made invisible.
                var libraryManager = (CurrencyManager)LibraryDataGrid.BindingContext[LibraryDataGrid.DataSource];
                libraryManager.SuspendBinding();
                foreach (var row in toHide)
                {
                    LibraryDataGrid.Rows[row.Index].Visible = false;
                }
                libraryManager.ResumeBinding();

                // The live value column is added again because UpdateDataGrid cleared every
                // column. It is unbound, so its cells keep values only until the next rebind.
                CapturingDataGridView.Columns.Add(LiveDataValueColunm, MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_CurrentValue);
                Tracer.WriteLine(TraceLevel.Info, "Current Value added", true);
                // NullValue makes a null cell show the error text, which is the state of every
                // cell until a reading arrives.
                CapturingDataGridView.Columns[LiveDataValueColunm].DefaultCellStyle.NullValue = MelnoZa.Common.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Error;

                foreach (var row in CapturingDataGridView.Rows.OfType<DataGridViewRow>())
                {
                    var cell = row.Cells[LiveDataValueColunm];
                    // Every live value is reset, and the cell's ErrorText gets the handler's
                    // message for a null result state.
                    cell.Value = null;
                    cell.ErrorText = VciCommunicationHandler.GetErrorMessageForResultState(null, null, true);
                }

                // Every rebind sends the in-use list to the handler at once, so capturing changes
                // take effect before Apply. Dispose undoes this on a No result.
                UpdatePidsInUse();

                // Both selections are cleared, so after any change the user starts from an empty
                // selection.
                CapturingDataGridView.ClearSelection();
                LibraryDataGrid.ClearSelection();
            }
        }
        /// <summary>
        ///     Updates grid view.
        /// </summary>
        /// <param name="dgView">Target DataGridView for update.</param>
        /// <param name="targetList">Source of values.</param>
        private void UpdateDataGrid(DataGridView dgView, List<ObdiiBase<double>> targetList)
        {
            // The handler is detached while the data source is swapped, so the selection changes
            // this causes do not reach OnSelectionChanged.
            dgView.SelectionChanged -= OnSelectionChanged;
            // Clearing the columns first lets auto-generation rebuild them from the new list and
            // removes the old CurrentValue column.
            dgView.Columns.Clear();
            dgView.DataSource = null;
            dgView.DataSource = targetList;
            dgView.SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        ///     Sets the PIDs in use as the active command list.
        /// </summary>
        private void UpdatePidsInUse()
        {
            // The handler gets a new ObdiiCommandList filled from _inUsePids, not the working list
            // itself.
            ObdiiCommandList customIn = new ObdiiCommandList();
            customIn.AddRange(_inUsePids);
            _diagnosticDeviceDecoder.SetActiveCommandList(customIn);
        }

        /// <summary>
        ///     Occurs when mouse button is released.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button disarms the drag. A release in the grid where the press began
            // re-runs OnSelectionChanged, so the selection frozen during the press is replaced by
            // the final one.
            _isMouseClickStart = false;
            var dataGridView = sender as DataGridView;
            if (dataGridView == null)
            {
                return;
            }

            if (_dragSourceSender == dataGridView.Name)
            {
                OnSelectionChanged(dataGridView, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Occurs when mouse button is triggered over one of grids.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMouseClickedOnDataGridCell(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A double-click opens the edit dialog for that single row in either grid. A
            // double-click on a header gives RowIndex -1, which sets the selection to null, so
            // OnEditClicked returns without doing anything.
            var grid = sender as DataGridView;
            if (grid == null)
            {
                return;
            }

            grid.ClearSelection();
            int rowIndex = e.RowIndex;
            _currentSelectedRows = rowIndex < 0 ? null : new List<DataGridViewRow> { grid.Rows[rowIndex] };

            OnEditClicked(null, null);
        }

        /// <summary>
        ///     Paints the non-custom PIDs in the capturing list grey.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPidInLibraryCellPaint(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have RowIndex -1 and are skipped.
            var rowIndex = e.RowIndex;
            if (rowIndex < 0)
            {
                return;
            }

            // Every cell of a row whose item is not an ObdiiCustom gets a light grey background.
            // This painting is wired only to the capturing grid.
            if (CapturingDataGridView.Rows[rowIndex].DataBoundItem is ObdiiCustom == false)
            {
                e.CellStyle.BackColor = Color.LightGray;
            }
        }

        /// <summary>
        ///     Called when the VCI device name has changed.
        /// </summary>
        /// <param name="name">New device name.</param>
        public void VciDeviceNameChanged(string name)
        {
        }

        /// <summary>
        ///     Called when the vehicle identification number has changed.
        /// </summary>
        /// <param name="vin">New vehicle identification number.</param>
        public void VehicleIdentificationNumberChanged(string vin)
        {
        }

        /// <summary>
        ///     Called when new PID value is received.
        /// </summary>
        /// <param name="aRequest">New request received from VCI.</param>
        public void NewPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
            // Values come from the VCI side and may arrive on another thread, so each call is
            // posted to the UI thread before any cell is touched.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => NewPidValueReceived(aRequest)));
            }
            else
            {
                if (aRequest is ObdiiBase<double> obdii)
                {
                    // Contains guarantees that IndexOf finds the PID. Because the grid is bound to
                    // the sorted _inUsePids, that index is also the row of the PID.
                    if (_inUsePids.Contains(obdii) && CapturingDataGridView.Rows.Count != 0)
                    {
                        var index = _inUsePids.IndexOf(obdii);
                        double value = obdii.Result;
                        var cell = CapturingDataGridView.Rows[index].Cells[LiveDataValueColunm];
                        // A NaN result marks a failed evaluation. The cell is nulled so the
                        // column's NullValue text shows, and the reason goes into ErrorText. Only
                        // custom PIDs carry a result error and state.
                        if (double.IsNaN(value))
                        {
                            cell.Value = null;
                            var custom = obdii as ObdiiCustom;
                            var exception =
                                custom?.CustomResultError;
                            var message = string.Empty;
                            if (exception != null)
                            {
                                message = exception.Message;
                            }

                            cell.ErrorText = VciCommunicationHandler.GetErrorMessageForResultState(custom?.CustomResultState, message, true);
                        }
                        else
                        {
                            // The result and the format "0.#" are passed to the PID's units
                            // object. The format keeps at most one decimal, so 12.34 becomes 12.3
                            // and 12.0 becomes 12.
                            cell.Value = obdii.Units.ToString(obdii.Result, "0.#");
                            // A valid value clears any earlier error shown for this cell.
                            cell.ErrorText = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Adds a newly created custom PID to the library.
        /// </summary>
        /// <param name="pid">PID to add.</param>
        private void AddPid(ObdiiCustom pid)
        {
            // The new PID is added to the library only. Rebinding places it in Pid order and
            // pushes the unchanged in-use list again.
            _pidLibrary.Add(pid);
            UpdateDataSource();
        }

        /// <summary>
        ///     Indicates that live editing PID has value.
        /// </summary>
        /// <param name="aRequest">Live editing request.</param>
        public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
        }
        #endregion
        #endregion
    }
}
