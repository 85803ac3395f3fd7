using System;
using System.Globalization;
using System.Windows.Forms;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Resources = NoiseVibrationHarshness.Properties.Resources;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary
{
    /// <summary>
    /// Dialog to add a custom OBD-II PID or edit one (the behaviour gives the title, the starting values and
    /// the duplicate check): PID number (hex 00-FF), description, formula over the response bytes A, B, ...
    /// and units. OK raises <see cref="AddPid"/> with the new PID.
    /// </summary>
    public class AddEditPid : Form
    {
        private readonly IAddEditBehaviour _behaviour;
        private readonly VciCommunicationHandler _vciCommunicationHandler;
        private readonly TextBox _pid = new TextBox { Width = 60, MaxLength = 2, CharacterCasing = CharacterCasing.Upper };
        private readonly TextBox _description = new TextBox { Width = 250 };
        private readonly TextBox _formula = new TextBox { Width = 250 };
        private readonly TextBox _units = new TextBox { Width = 80 };
        private readonly ErrorProvider _errorProvider = new ErrorProvider();

        public AddEditPid(IAddEditBehaviour behaviour, VciCommunicationHandler vciCommunicationHandler)
        {
            _behaviour = behaviour;
            _vciCommunicationHandler = vciCommunicationHandler;

            Text = behaviour.Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            _pid.Text = behaviour.Pid;
            _description.Text = behaviour.Description;
            _formula.Text = behaviour.Formula;
            _units.Text = behaviour.Units;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            AddRow(layout, "PID (hex)", _pid);
            AddRow(layout, "Description", _description);
            AddRow(layout, "Formula", _formula);
            AddRow(layout, "Units", _units);

            var ok = OkCancelRow.Add(this, layout);
            ok.Click += OnOkClick;
            Controls.Add(layout);
        }

        /// <summary>
        /// Raised with the PID the user entered when OK is clicked and the entry is valid.
        /// </summary>
        public event Action<ObdiiCustom> AddPid;

        private static void AddRow(TableLayoutPanel layout, string text, Control control)
        {
            layout.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            // The box sits in a cell panel of its own: Mono's ErrorProvider adds its icon as a sibling
            // control, which in the table itself would take a cell and break the layout.
            var cell = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
            cell.Controls.Add(control);
            layout.Controls.Add(cell);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            _errorProvider.Clear();

            if (!byte.TryParse(_pid.Text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte pid))
            {
                _errorProvider.SetError(_pid, Resources.AddEditPidOutOfRangeError);
                return;
            }

            if (string.IsNullOrWhiteSpace(_description.Text))
            {
                _errorProvider.SetError(_description, Resources.AddEditPidDescriptionRequired);
                return;
            }

            ObdiiCustom customPid;
            try
            {
                customPid = new ObdiiCustom(pid, _formula.Text.Trim(), _description.Text.Trim(), _units.Text.Trim());
            }
            catch (Exception exception)
            {
                _errorProvider.SetError(_formula, string.Format(Resources.AddEditPidInvalidFormulaError, exception.Message));
                return;
            }

            if (_behaviour.FoundDuplicate(customPid))
            {
                _errorProvider.SetError(_formula, Resources.AddEditPidDuplicateError);
                return;
            }

            AddPid?.Invoke(customPid);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
