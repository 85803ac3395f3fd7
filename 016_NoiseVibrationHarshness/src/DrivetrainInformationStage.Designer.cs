using System.ComponentModel;
using System.Windows.Forms;

partial class DrivetrainInformationStage
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

	#region Windows Form Designer generated code

	private Label label2;
	private Button btnFourWheelDrive;
	private Button btnAllWheelDrive;
	private Button btnFrontWheelDrive;
	private Button btnRearWheelDrive;

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrivetrainInformationStage));
        this.label2 = new System.Windows.Forms.Label();
        this.btnFourWheelDrive = new System.Windows.Forms.Button();
        this.btnAllWheelDrive = new System.Windows.Forms.Button();
        this.btnFrontWheelDrive = new System.Windows.Forms.Button();
        this.btnRearWheelDrive = new System.Windows.Forms.Button();
        this.SuspendLayout();
        resources.ApplyResources(this.Description, "Description");
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        resources.ApplyResources(this.btnFourWheelDrive, "btnFourWheelDrive");
        this.btnFourWheelDrive.Name = "btnFourWheelDrive";
        this.btnFourWheelDrive.UseVisualStyleBackColor = true;
        this.btnFourWheelDrive.Click += new System.EventHandler(this.drivetrainSelectionButton_Click);
        resources.ApplyResources(this.btnAllWheelDrive, "btnAllWheelDrive");
        this.btnAllWheelDrive.Name = "btnAllWheelDrive";
        this.btnAllWheelDrive.UseVisualStyleBackColor = true;
        this.btnAllWheelDrive.Click += new System.EventHandler(this.drivetrainSelectionButton_Click);
        resources.ApplyResources(this.btnFrontWheelDrive, "btnFrontWheelDrive");
        this.btnFrontWheelDrive.Name = "btnFrontWheelDrive";
        this.btnFrontWheelDrive.UseVisualStyleBackColor = true;
        this.btnFrontWheelDrive.Click += new System.EventHandler(this.drivetrainSelectionButton_Click);
        resources.ApplyResources(this.btnRearWheelDrive, "btnRearWheelDrive");
        this.btnRearWheelDrive.Name = "btnRearWheelDrive";
        this.btnRearWheelDrive.UseVisualStyleBackColor = true;
        this.btnRearWheelDrive.Click += new System.EventHandler(this.drivetrainSelectionButton_Click);
        // 
        // DrivetrainInformationStage
        // 
        this.Controls.Add(this.label2);
        this.Controls.Add(this.btnFourWheelDrive);
        this.Controls.Add(this.btnAllWheelDrive);
        this.Controls.Add(this.btnFrontWheelDrive);
        this.Controls.Add(this.btnRearWheelDrive);
        this.Name = "DrivetrainInformationStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.btnRearWheelDrive, 0);
        this.Controls.SetChildIndex(this.btnFrontWheelDrive, 0);
        this.Controls.SetChildIndex(this.btnAllWheelDrive, 0);
        this.Controls.SetChildIndex(this.btnFourWheelDrive, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

	}

	#endregion
}
