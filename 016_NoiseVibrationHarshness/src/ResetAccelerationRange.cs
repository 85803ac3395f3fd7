/*
 * Shows the controller's calculable vibrations in a tree where each node's check state is drawn as
 * an image and mirrors the vibration's Enabled flag, and lets custom vibrations be added, edited
 * and removed. SetController subscribes to the controller's Changed event, and Reload rebuilds the
 * whole tree from AllVibrations. Built-in vibrations that share a runtime type are grouped under
 * an untagged parent, and custom ones follow at top level. Clicking a node's image or pressing
 * Space goes through HandleCheckVibChanged, which flips the image, writes Enabled and recomputes
 * parent states. Removing and editing act on the custom vibration last picked by a label click,
 * together with the custom vibrations whose BaseVibration chain leads back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Vibrations;
using Preferences = MelnoZa.Common.Preferences;

internal class ResetAccelerationRange : UserControl
{
    private VibrationController _vibrationController;
    /// <summary>
    /// The AnyEnabled value last reported through AnyEnabledChanged, so that Reload raises the
    /// event only when the value differs.
    /// </summary>
    private bool _hasAny;
    /// <summary>
    /// Custom vibration picked by a label click; while it is null the Edit and Remove buttons stay
    /// disabled.
    /// </summary>
    private CustomVibration _selectedNode;

    private IContainer components;
    private TreeView _treeView;
    private GroupBox _groupBox;
    private TableLayoutPanel tableLayoutPanel1;
    private CheckBox _displayUnknownVibCheckbox;
    private TableLayoutPanel tableLayoutPanel2;
    private Button _removeButton;
    private Button _addButton;
    private Button _editButton;

    public ResetAccelerationRange()
    {
        InitializeComponent();
        _hasAny = false;
    }

    /// <summary>
    /// Raised by the DisplayUnknownVibrations setter even when the value is unchanged, and also by
    /// the checkbox's CheckedChanged handler when the value really changes.
    /// </summary>
    public event Action Modified;

    /// <summary>
    /// Raised only from Reload, and only when AnyEnabled differs from the value in _hasAny.
    /// </summary>
    public event Action<bool> AnyEnabledChanged;

    public bool DisplayUnknownVibrations
    {
        get => _displayUnknownVibCheckbox.Checked;
        set
        {
            _displayUnknownVibCheckbox.Checked = value;
            OnModified();
        }
    }

    /// <summary>
    /// Determines if there are any vibration types that are enabled.
    /// </summary>
    public bool AnyEnabled
    {
        // Reads the vibrations' Enabled flags rather than the node images. Group parents carry no
        // Tag, so their GetNodeVib is null and only their children count.
        get
        {
            foreach (TreeNode node1 in _treeView.Nodes)
            {
                foreach (TreeNode node2 in node1.Nodes)
                {
                    var vib = GetNodeVib(node2);

                    if (vib.Enabled)
                        return true;
                }

                var node1Vib = GetNodeVib(node1);

                if (node1Vib != null && node1Vib.Enabled)
                    return true;
            }

            return false;
        }
    }
    
    private static Preferences Prefs => Preferences.Instance;

    private static bool PromptToDeleteVibrations
    {
        // Any stored value other than "false" (trimmed, ignoring case) means prompt, including a
        // missing setting.
        get => !string.Equals((Prefs.GetValue("plugins.nvh.showconfirmationdialogwhenremovingvibration__dnsad") ?? string.Empty).Trim(),
            "false", StringComparison.InvariantCultureIgnoreCase);

        set => Prefs["plugins.nvh.showconfirmationdialogwhenremovingvibration__dnsad"] = (value ? "true" : "false");
    }

    public void ClearSelection()
    {
        _selectedNode = null;

        _editButton.Enabled = _removeButton.Enabled = false;
    }

    /// <summary>
    /// Detaches from the previous controller first, so a replaced controller no longer triggers
    /// Reload on this control.
    /// </summary>
    public void SetController(VibrationController vibrationController)
    {
        if (_vibrationController != null)
            _vibrationController.Changed -= VibrationController_Changed;

        _vibrationController = vibrationController;
        _vibrationController.Changed += VibrationController_Changed;

        Reload();
    }

    /// <summary>
    /// Rebuilds the check images so they are drawn in the enabled or disabled style that matches
    /// the control.
    /// </summary>
    protected override void OnEnabledChanged(EventArgs e)
    {
        UpdateImages();
        base.OnEnabledChanged(e);
    }

    protected virtual void OnModified() => Modified?.Invoke();

    protected virtual void OnAnyEnabledChanged(bool value) => AnyEnabledChanged?.Invoke(value);

    /// <summary>
    /// Image indexes follow SetNodeChecked: 0 unchecked, 1 checked, 2 indeterminate. Any index
    /// above 0 counts as checked, so an indeterminate group parent reads as checked.
    /// </summary>
    private static bool GetNodeChecked(TreeNode node) => node.SelectedImageIndex > 0;

    private static void SetNodeChecked(TreeNode node, CheckState state)
    {
        node.SelectedImageIndex = state switch
        {
            CheckState.Unchecked => 0,
            CheckState.Checked => 1,
            CheckState.Indeterminate => 2,
            _ => throw new ArgumentOutOfRangeException(nameof(state))
        };

        // Mirrors the index so a node shows the same check image whether or not it is selected.
        node.ImageIndex = node.SelectedImageIndex;
    }

    private static Vibration GetNodeVib(TreeNode node) => node.Tag as Vibration;

    private static bool IsVibrationNode(TreeNode node) => GetNodeVib(node) != null;

    private void VibrationController_Changed(object sender, EventArgs e)
    {
        Reload();
    }

    /// <summary>
    /// Makes each node's image agree with its vibration's Enabled flag. A mismatch is passed to
    /// HandleCheckVibChanged, whose toggle then equals Enabled, so no Enabled value flips and no
    /// change is reported. Group parents are only refreshed through SetParentChild.
    /// </summary>
    private void UpdateTreeviewCheckbox()
    {
        foreach (TreeNode node in _treeView.Nodes)
        {
            if (node.Tag == null)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    if (GetNodeChecked(child) != ((Vibration)child.Tag).Enabled)
                        HandleCheckVibChanged(child);
                }

                node.ExpandAll();
            }
            else
            {
                if (GetNodeChecked(node) != ((Vibration)node.Tag).Enabled)
                    HandleCheckVibChanged(node);
            }
        }
        
        _treeView.ExpandAll();
    }

    /// <summary>
    /// Rebuilds the tree from scratch and then syncs the check images. For example, three
    /// vibrations of one type with Orders 1, 2 and 2.5 become a parent node named after the first
    /// vibration, with children labelled "1 order", "2 order" and "2.5 order".
    /// </summary>
    private void Reload()
    {
        _treeView.Nodes.Clear();

        var types = new Dictionary<Type, List<TreeNode>>();
        
        var vibs = _vibrationController.AllVibrations();

        foreach (var vib in vibs)
        {
            // Custom vibrations are left out here and appended by the second loop, so they are
            // never grouped and sit after every built-in node.
            if (vib is CustomPulleyVibration || vib is CustomVibration)
                continue;

            if (vib.CanCalculate == false)
                continue;
            
            Type t = vib.GetType();
            if (!types.ContainsKey(t))
                types.Add(vib.GetType(), new List<TreeNode>());

            var newVibNode = new TreeNode(vib.DisplayName) {Tag = vib};

            types[vib.GetType()].Add(newVibNode);
        }

        foreach (var kvp in types)
        {
            // The parent created here has no Tag. UpdateTreeviewCheckbox and IsVibrationNode rely
            // on that to tell groups from vibration nodes.
            if (kvp.Value.Count > 1)
            {
                var list = kvp.Value;
                var vib = (Vibration)list[0].Tag;
                var node = _treeView.Nodes.Add(vib.DisplayName);
                node.Nodes.AddRange(list.ToArray());

                foreach (TreeNode nodeChild in node.Nodes)
                {
                    var nodeChildVib = GetNodeVib(nodeChild);
                    nodeChild.Text = string.Format("{0:0.#} order", nodeChildVib.Order);
                }
            }
            else if (kvp.Value.Count == 1)
            {
                _treeView.Nodes.Add(kvp.Value[0]);
            }
        }

        foreach (var vib in vibs)
        {
            if (vib is CustomPulleyVibration || vib is CustomVibration)
            {
                if (!vib.CanCalculate) continue;
                var node = new TreeNode(vib.DisplayName) { Tag = vib };
                _treeView.Nodes.Add(node);
            }
        }


        // Nodes whose own index was never set use index 0, the unchecked image.
        _treeView.SelectedImageIndex = _treeView.ImageIndex = 0;

        UpdateImages();

        UpdateTreeviewCheckbox();

        // The check images must be synced before this point, since AnyEnabled drives whether
        // AnyEnabledChanged fires.
        var update = AnyEnabled;
        if (_hasAny != update)
            OnAnyEnabledChanged(update);

        _hasAny = update;
    }

    /// <summary>
    /// Creates one image per CheckState value in enum order (Unchecked, Checked, Indeterminate), so
    /// the list positions match the indexes used by SetNodeChecked. Each image is drawn from a
    /// three-state sample CheckBox using the tree's background and this control's Enabled state.
    /// </summary>
    private void UpdateImages()
    {
        _treeView.ImageList = new ImageList();

        using (var sample = new CheckBox())
        {
            sample.ThreeState = true;
            sample.BackColor = _treeView.BackColor;
            sample.Size = _treeView.ImageList.ImageSize;
            sample.Enabled = Enabled;

            foreach (CheckState state in Enum.GetValues(typeof(CheckState)))
            {
                var bmp = new System.Drawing.Bitmap(sample.Width, sample.Width);
                sample.CheckState = state;
                sample.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width - 1, bmp.Height - 1));
                _treeView.ImageList.Images.Add(bmp);
            }
        }
    }

    private void _displayUnknownVibCheckbox_CheckedChanged(object sender, EventArgs e) => OnModified();

    private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
    {
        // The handler is detached while it runs so that an AfterCheck raised during handling does
        // not re-enter it.
        _treeView.AfterCheck -= TreeView_AfterCheck;

        TreeNode node = e.Node;
        
        HandleCheckVibChanged(node);

        _treeView.AfterCheck += TreeView_AfterCheck;
    }

    /// <summary>
    /// Flips the node's image first and then pushes the new state into the model. Example: a group
    /// with one of three children enabled is indeterminate (index 2), which reads as checked, so
    /// the flip makes it unchecked and the enabled child is unchecked and disabled.
    /// </summary>
    private void HandleCheckVibChanged(TreeNode node)
    {
        SetNodeChecked(node, GetNodeChecked(node) ? CheckState.Unchecked : CheckState.Checked);

        bool changedSomething = false;

        // OnChangedEnabled is switched off while Enabled flags are written and restored in finally
        // even if a write throws.
        _vibrationController.OnChangedEnabled = false;
        try
        {
            if (IsVibrationNode(node))
            {
                var bState = GetNodeChecked(node);
                var vib = GetNodeVib(node);

                changedSomething = vib.Enabled != bState;
                vib.Enabled = bState;
                // Recomputes every group parent's tri-state after a single child has changed.
                SetParentChild();
            }
            else
            {
                var checkedState = GetNodeChecked(node);

                foreach (TreeNode child in node.Nodes)
                {
                    if (GetNodeChecked(child) != checkedState)
                    {
                        SetNodeChecked(child, checkedState ? CheckState.Checked : CheckState.Unchecked);
                        var newState = GetNodeChecked(child);
                        var vib = GetNodeVib(child);

                        // Keeps any earlier true, so one changed child in the group is enough for
                        // OnChanged to be called.
                        changedSomething = changedSomething || vib.Enabled != newState;
                        vib.Enabled = newState;
                    }
                }

                if (checkedState)
                    node.Expand();
                else
                    node.Collapse();
            }
        }
        finally
        {
            _vibrationController.OnChangedEnabled = true;
        }

        // Calls OnChanged once, after OnChangedEnabled has been restored, and only when some
        // Enabled value actually flipped.
        if (changedSomething)
            _vibrationController.OnChanged();
    }

    /// <summary>
    /// Counts the checked children of each group. None gives Unchecked, all give Checked, and a mix
    /// gives Indeterminate; for example, 2 of 3 checked gives Indeterminate.
    /// </summary>
    private void SetParentChild()
    {
        foreach (TreeNode node in _treeView.Nodes)
        {
            if (node.Nodes.Count <= 0)
                continue;

            int enabled = 0;
            foreach (var child in node.Nodes)
                if (GetNodeChecked((TreeNode)child))
                    ++enabled;

            bool none = enabled == 0;
            bool all = enabled == node.Nodes.Count;
            if (none)
            {
                SetNodeChecked(node, CheckState.Unchecked);
            }
            else if (all)
            {
                SetNodeChecked(node, CheckState.Checked);
            }
            else
            {
                SetNodeChecked(node, CheckState.Indeterminate);
            }
        }
    }
    /// <summary>
    /// Acts on the tree's own selected node, which is not the same as _selectedNode, and leaves the
    /// Edit and Remove selection as it is.
    /// </summary>
    private void _treeView_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Space)
        {
            if (_treeView.SelectedNode != null)
                HandleCheckVibChanged(_treeView.SelectedNode);
        }
    }

    private void _treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
        var hit = _treeView.HitTest(e.X, e.Y);
        if (e.Button == MouseButtons.Left)
        {
            // A click on the check image toggles the node and drops the custom selection. A click
            // on the text only selects the node, and only a CustomVibration enables Edit and
            // Remove.
            if (hit.Location == TreeViewHitTestLocations.Image)
            {
                HandleCheckVibChanged(e.Node);
                ClearSelection();
            }
            else if (hit.Location == TreeViewHitTestLocations.Label)
            {
                CheckIfCustomVibration(e.Node);
            }
        }
    }

    private bool CheckIfCustomVibration(TreeNode treeNode)
    {
        _selectedNode = treeNode.Tag as CustomVibration;
        _editButton.Enabled = _removeButton.Enabled = (_selectedNode != null);

        return _selectedNode != null;
    }

    /// <summary>
    /// Every repaint of the control clears the custom selection.
    /// </summary>
    private void ResetAccelerationRange_Paint(object sender, PaintEventArgs e) => ClearSelection();


    /// <summary>
    /// With no linked vibrations, the local function prompts (unless the preference turned
    /// prompting off) or returns OK. With linked ones, a Yes/No/Cancel dialog asks whether to
    /// remove them as well. Yes or OK removes the selection plus everything linked, No removes only
    /// the selection, and Cancel removes nothing. OnChanged and ClearSelection still run in every
    /// case.
    /// </summary>
    private void _removeButton_Click(object sender, EventArgs e)
    {
        if (_selectedNode != null)
        {
            List<CustomVibration> pulleys = GetLinkedPulleyVibs(_selectedNode);

            var result = pulleys.Count == 0
                ? stuff()
                : MessageBox.Show(this, 
                    string.Format(Resources.AddVibrationControl_RemoveButton_Click_Remove_Multiple,
                        _selectedNode.Tag,
                        string.Join(" ,", pulleys.Select(p => p.Tag))),
                    Resources.AddVibrationControl_RemoveButton_Click_Remove_All,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            
            var toDelete = new List<CustomVibration> {_selectedNode};
            
            DialogResult stuff()
            {
                if (PromptToDeleteVibrations)
                {
                    var validResult = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(
                        string.Format(Resources.AddVibrationControl_RemoveButton_Click_Remove_Single, _selectedNode.Tag),
                        MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1,
                        Resources.Dont_show_this_message_again,
                        false, out var noshowAgain, MessageBoxIcon.Question,
                        caption: "Remove Custom Vibration");

                    // Stored even when Cancel is chosen, so ticking the option stops later prompts
                    // either way.
                    PromptToDeleteVibrations = !noshowAgain;

                    return validResult;
                }

                return DialogResult.OK;
            }

            // Only the linked vibrations whose BaseVibration is the selected one itself are passed
            // to ResetCustomVibrationsToDefault.
            if (result == DialogResult.No)
            {
                //toDelete already has us in it, we don't need to add our pulleys to it
                
                //Re-enables all vibs that use our pulley stuff
                _vibrationController.ResetCustomVibrationsToDefault(pulleys.Where(PointsToOurVibration));
                _vibrationController.RemoveCustomVibrations(toDelete);
            }
            else if (result != DialogResult.Cancel)
            {
                if (pulleys.Count > 0)
                    toDelete = toDelete.Concat(pulleys).ToList();

                _vibrationController.RemoveCustomVibrations(toDelete);
            }

            _vibrationController.OnChanged();
            ClearSelection();
        }
    }

    /// <summary>
    /// Collects the other custom vibrations whose BaseVibration leads back to vib, directly or
    /// through vibrations already collected. Each pass adds the first new match and restarts. A
    /// pass that adds nothing ends the loop when the last vibration it checked has the highest
    /// IndexPosition. Example: B based on A and C based on B gives [B, C] for A.
    /// </summary>
    private List<CustomVibration> GetLinkedPulleyVibs(CustomVibration vib)
    {
        bool shouldStop = false;
        List<CustomVibration> linkedPulleyVibs = new List<CustomVibration>();

        //type is custom vib because that's our base selection
        var custVibs = _vibrationController.AllVibrations().Where(
                                                                  v => v is CustomVibration cV && cV != vib)
                                           .Cast<CustomVibration>();
        
        // A null vib, as the Add path passes, gives an empty list.
        if (!custVibs.Any() || vib == null)
            return linkedPulleyVibs;

        int max = custVibs.Max(a => a.IndexPosition);
        while (!shouldStop)
        {
            // The query is deferred, so Count() and each pass enumerate it again; the loop also
            // ends once every other custom vibration is linked.
            if (linkedPulleyVibs.Count == custVibs.Count())
                break;

            foreach (var custVib in custVibs)
            {
                if (custVib.BaseVibration is CustomVibration baseCustVib
                   && linkedPulleyVibs.Any(p => p.Equals(custVib)) == false
                   && (vib.Equals(baseCustVib) || linkedPulleyVibs.Any(p => p.Equals(baseCustVib))))
                {
                    linkedPulleyVibs.Add(custVib);
                    break;
                }

                shouldStop = custVib.IndexPosition == max;
            }
        }

        return linkedPulleyVibs;
    }

    private void _editButton_Click(object sender, EventArgs e)
    {
        OpenVibrationForm(_selectedNode);
    }

    private void _addButton_Click(object sender, EventArgs e)
    {
        OpenVibrationForm();
    }
    
    /// <summary>
    /// A null vibrationToEdit opens the form for a new vibration with an empty linked list.
    /// Afterwards OnChanged is always called, whatever the dialog returned.
    /// </summary>
    private void OpenVibrationForm(CustomVibration vibrationToEdit = null)
    {
        using (var form = new CustomVibrationForm(_vibrationController, vibrationToEdit, GetLinkedPulleyVibs(vibrationToEdit)))
        {
            // The position is built from this control's Right and Bottom minus the form's size,
            // then converted to screen coordinates with PointToScreen.
            form.Location = PointToScreen(new System.Drawing.Point(Right - form.Width, Bottom - form.Height));
            form.ShowDialog();
        }
        
        _vibrationController.OnChanged();
        ClearSelection();
    }

    /// <summary>
    /// With no custom vibration selected, _selectedNode is null, so a double click opens the form
    /// exactly as Add does.
    /// </summary>
    private void _treeView_DoubleClick(object sender, EventArgs e)
    {
        _editButton_Click(null, null);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the child controls, applies sizes and text from the resource file and wires the event
    /// handlers. Layout stays suspended until every child is placed.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ResetAccelerationRange));
        _treeView = new TreeView();
        _groupBox = new GroupBox();
        tableLayoutPanel1 = new TableLayoutPanel();
        _displayUnknownVibCheckbox = new CheckBox();
        tableLayoutPanel2 = new TableLayoutPanel();
        _removeButton = new Button();
        _addButton = new Button();
        _editButton = new Button();
        _groupBox.SuspendLayout();
        tableLayoutPanel1.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        SuspendLayout();
        // 
        // _treeView
        // 
        resources.ApplyResources(_treeView, "_treeView");
        _treeView.Name = "_treeView";
        _treeView.AfterCheck += TreeView_AfterCheck;
        _treeView.NodeMouseClick += _treeView_NodeMouseClick;
        _treeView.DoubleClick += _treeView_DoubleClick;
        _treeView.KeyUp += _treeView_KeyUp;
        // 
        // _groupBox
        // 
        _groupBox.Controls.Add(tableLayoutPanel1);
        resources.ApplyResources(_groupBox, "_groupBox");
        _groupBox.Name = "_groupBox";
        _groupBox.TabStop = false;
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(_treeView, 0, 0);
        tableLayoutPanel1.Controls.Add(_displayUnknownVibCheckbox, 0, 1);
        tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // _displayUnknownVibCheckbox
        // 
        resources.ApplyResources(_displayUnknownVibCheckbox, "_displayUnknownVibCheckbox");
        _displayUnknownVibCheckbox.Name = "_displayUnknownVibCheckbox";
        _displayUnknownVibCheckbox.UseVisualStyleBackColor = true;
        _displayUnknownVibCheckbox.CheckedChanged += _displayUnknownVibCheckbox_CheckedChanged;
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
        tableLayoutPanel2.Controls.Add(_removeButton, 0, 1);
        tableLayoutPanel2.Controls.Add(_addButton, 0, 0);
        tableLayoutPanel2.Controls.Add(_editButton, 0, 2);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // _removeButton
        // 
        resources.ApplyResources(_removeButton, "RemoveButton");
        _removeButton.Name = "RemoveButton";
        _removeButton.UseVisualStyleBackColor = false;
        _removeButton.Click += _removeButton_Click;
        // 
        // _addButton
        // 
        resources.ApplyResources(_addButton, "AddButton");
        _addButton.Name = "AddButton";
        _addButton.UseVisualStyleBackColor = false;
        _addButton.Click += _addButton_Click;
        // 
        // _editButton
        // 
        resources.ApplyResources(_editButton, "EditButton");
        _editButton.Name = "EditButton";
        _editButton.UseVisualStyleBackColor = false;
        _editButton.Click += _editButton_Click;
        // 
        // ResetAccelerationRange
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_groupBox);
        Name = "AddVibrationControl";
        Paint += ResetAccelerationRange_Paint;
        _groupBox.ResumeLayout(false);
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        tableLayoutPanel2.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// Compares only the direct BaseVibration with the current selection, so vibrations linked
    /// further down the chain do not match.
    /// </summary>
    private bool PointsToOurVibration(CustomVibration vib) => vib.BaseVibration.Equals(_selectedNode);
}
