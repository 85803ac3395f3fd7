using System;
using System.Globalization;
using System.Windows.Forms;
using Velbebex.Common;
using Resources = MelnoZa.Properties.Resources;

namespace MelnoZa
{
	/// <summary>
	/// Vehicle details of the current test: make, model, year, identification (VIN) and notes.
	/// The label under the identification says whether the id shown is a VIN read over OBD (from
	/// the vehicle attached now, or kept from an earlier read) or one entered by hand; editing the
	/// id makes it a manually entered one.
	/// </summary>
	public partial class DetailsForm : Form
	{
		private string vehicleIdFromCurrentlyAttachedObd;
		private string vehicleIdFromPreviouslyAttachedObd;

		public DetailsForm()
		{
			InitializeComponent();
			makeComboBox.ModelComboBox = modelComboBox;
			UpdateIdSourceLabel();
		}

		public VehicleLibrary.Make VehicleMake
		{
			get { return makeComboBox.SelectedMake; }
			set { makeComboBox.SelectedMake = value; }
		}

		public VehicleLibrary.Model VehicleModel
		{
			get { return modelComboBox.SelectedModel; }
			set { modelComboBox.SelectedModel = value; }
		}

		public string VehicleYear
		{
			get { return yearTextBox.Text.Trim(); }
			set { yearTextBox.Text = value ?? string.Empty; }
		}

		public string VehicleId
		{
			get { return idTextBox.Text.Trim(); }
			set { idTextBox.Text = value ?? string.Empty; }
		}

		public string Notes
		{
			get { return notesTextBox.Text; }
			set { notesTextBox.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// The VIN read over OBD from the vehicle attached now, or null when there is none.
		/// </summary>
		public string VehicleIdFromCurrentlyAttachedObd
		{
			get { return vehicleIdFromCurrentlyAttachedObd; }
			set
			{
				vehicleIdFromCurrentlyAttachedObd = value;
				UpdateIdSourceLabel();
			}
		}

		/// <summary>
		/// The VIN stored from an earlier OBD read and not edited since, or null when there is none.
		/// </summary>
		public string VehicleIdFromPreviouslyAttachedObd
		{
			get { return vehicleIdFromPreviouslyAttachedObd; }
			set
			{
				vehicleIdFromPreviouslyAttachedObd = value;
				UpdateIdSourceLabel();
			}
		}

		/// <summary>
		/// True when the id shown is one of the VINs read over OBD, unchanged.
		/// </summary>
		public bool VehicleIdCameFromObd
		{
			get
			{
				string id = VehicleId;
				return !string.IsNullOrEmpty(id) &&
				       (id == vehicleIdFromCurrentlyAttachedObd || id == vehicleIdFromPreviouslyAttachedObd);
			}
		}

		private void UpdateIdSourceLabel()
		{
			if (string.IsNullOrEmpty(VehicleId))
			{
				idSourceLabel.Text = string.Empty;
			}
			else
			{
				idSourceLabel.Text = VehicleIdCameFromObd
					? Resources.DetailsForm_UpdateIdSourceLabel_This_VIN_was_read_via_OBD_
					: Resources.DetailsForm_UpdateIdSourceLabel_This_ID_was_manually_entered_;
			}
		}

		private void IdTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateIdSourceLabel();
		}

		/// <summary>
		/// A year that is not a whole number keeps the form open.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			if (VehicleYear.Length != 0 && !int.TryParse(VehicleYear, NumberStyles.Integer, CultureInfo.CurrentCulture, out _))
			{
				MessageBox.Show(this, string.Format(Resources.DetailsForm_CouldNotParseYear, VehicleYear), Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				yearTextBox.Focus();
				DialogResult = DialogResult.None;
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
