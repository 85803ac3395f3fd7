/*
 * Builds a dialog that either creates a custom vibration through the vibration controller or
 * rewrites the base, multiplier and fixed frequency of an existing one in place. The constructor
 * fills the base list from the controller, leaving out the excluded vibrations. When a vibration
 * is being edited, it also seeds the fields from that vibration. The base choice controls the
 * fixed-frequency field, which is enabled only while the fixed-frequency entry is selected.
 * Nothing is written until OK passes validation, and then the dialog closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.Vibrations;

/// <summary>
/// Dialog to add a custom vibration, or edit one: a multiple (correction factor) of another vibration, or of a
/// fixed frequency when no base vibration is chosen. Vibrations based on the edited one (linked pulleys) and the
/// edited one itself are not offered as its base, so no vibration ends up based on itself.
/// </summary>
internal class CustomVibrationForm : Form
{
    /// <summary>
    /// Sentinel first entry of the base list; IsFixedFrequency compares the selection against this
    /// string, so every other entry is a Vibration.
    /// </summary>
    private const string FixedFrequencyItem = "(Fixed frequency)";

    private readonly VibrationController _vibrationController;
    private readonly CustomVibration _vibrationToEdit;
    private readonly TextBox _displayName = new TextBox { Width = 200 };
    private readonly TextBox _shortName = new TextBox { Width = 80 };
    private readonly ComboBox _baseVibration = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
    /// <summary>
    /// Accepts 0.001 to 1000, shown to three decimals, so a multiplier of zero cannot be entered.
    /// </summary>
    private readonly NumericUpDown _correctionFactor = new NumericUpDown { DecimalPlaces = 3, Minimum = 0.001m, Maximum = 1000m, Value = 1m, Width = 90 };
    private readonly NumericUpDown _fixedFrequency = new NumericUpDown { DecimalPlaces = 2, Maximum = 100000m, Width = 90 };

    public CustomVibrationForm(VibrationController vibrationController, CustomVibration vibrationToEdit, List<CustomVibration> linkedPulleyVibrations)
    {
        _vibrationController = vibrationController;
        _vibrationToEdit = vibrationToEdit;

        Text = vibrationToEdit == null ? "Add custom vibration" : "Edit custom vibration";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.Manual;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;

        _baseVibration.Items.Add(FixedFrequencyItem);
        // A null list of linked pulley vibrations counts as empty, and the set gives quick lookups
        // in the filter below.
        var excluded = new HashSet<Vibration>(linkedPulleyVibrations ?? new List<CustomVibration>());
        if (vibrationToEdit != null)
            excluded.Add(vibrationToEdit);
        foreach (Vibration vibration in vibrationController.AllVibrations().Where(v => !excluded.Contains(v)))
            _baseVibration.Items.Add(vibration);
        // Keeps the fixed-frequency field usable only while the fixed-frequency entry is selected.
        _baseVibration.SelectedIndexChanged += (sender, e) => _fixedFrequency.Enabled = IsFixedFrequency;

        if (vibrationToEdit != null)
        {
            _displayName.Text = vibrationToEdit.DisplayName;
            _shortName.Text = vibrationToEdit.Tag;
            // The names identify the vibration, so only its definition is edited.
            _displayName.ReadOnly = _shortName.ReadOnly = true;
            // Loaded values are clamped into the control's range because NumericUpDown throws on
            // out-of-range values: a stored factor of 0 shows as 0.001, and 1500 shows as 1000.
            _correctionFactor.Value = Math.Min(_correctionFactor.Maximum, Math.Max(_correctionFactor.Minimum, (decimal)vibrationToEdit.CorrectionFactor));
            _fixedFrequency.Value = Math.Min(_fixedFrequency.Maximum, Math.Max(_fixedFrequency.Minimum, (decimal)vibrationToEdit.FixedFrequency));
            // The cast to object lets ?? fall back to the sentinel string when the vibration has
            // no base.
            _baseVibration.SelectedItem = (object)vibrationToEdit.BaseVibration ?? FixedFrequencyItem;
        }
        else
        {
            // Index 0 is the fixed-frequency entry, so a new vibration starts as a fixed
            // frequency.
            _baseVibration.SelectedIndex = 0;
        }
        // Sets the state directly as well, so it is correct even if the selection above raised no
        // change event.
        _fixedFrequency.Enabled = IsFixedFrequency;

        var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
        AddRow(layout, "Name", _displayName);
        AddRow(layout, "Short name", _shortName);
        AddRow(layout, "Based on", _baseVibration);
        AddRow(layout, "Multiplier", _correctionFactor);
        AddRow(layout, "Fixed frequency (Hz)", _fixedFrequency);

        var ok = NoiseVibrationHarshness.Gui.OkCancelRow.Add(this, layout);
        ok.Click += OnOkClick;
        Controls.Add(layout);
    }

    /// <summary>
    /// object.Equals returns false for a null selection, so having nothing selected is treated like
    /// choosing a base vibration.
    /// </summary>
    private bool IsFixedFrequency => Equals(_baseVibration.SelectedItem, FixedFrequencyItem);

    private static void AddRow(TableLayoutPanel layout, string text, Control control)
    {
        layout.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
        layout.Controls.Add(control);
    }

    private void OnOkClick(object sender, EventArgs e)
    {
        // In edit mode the names are read-only copies of the vibration's own, so this check mainly
        // matters for new vibrations.
        if (string.IsNullOrWhiteSpace(_displayName.Text) || string.IsNullOrWhiteSpace(_shortName.Text))
        {
            MessageBox.Show(this, "Enter a name and a short name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        Vibration baseVibration = IsFixedFrequency ? null : (Vibration)_baseVibration.SelectedItem;
        // A vibration with a base always stores a fixed frequency of 0: choosing a base with
        // multiplier 2.5 passes that base, 2.5 and 0.
        double fixedFrequency = IsFixedFrequency ? (double)_fixedFrequency.Value : 0d;
        if (_vibrationToEdit == null)
        {
            _vibrationController.AddCustomVibration(baseVibration, (double)_correctionFactor.Value, _displayName.Text.Trim(), _shortName.Text.Trim(), fixedFrequency);
        }
        else
        {
            // The edited vibration is changed in place, so every holder of that object sees the
            // new definition at once.
            _vibrationToEdit.BaseVibration = baseVibration;
            _vibrationToEdit.CorrectionFactor = (double)_correctionFactor.Value;
            _vibrationToEdit.FixedFrequency = fixedFrequency;
        }

        // Only reached after validation, so OK with a blank name leaves the dialog open.
        DialogResult = DialogResult.OK;
        Close();
    }
}
