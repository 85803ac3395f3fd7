/*
 * Dialog for entering a firing order by clicking cylinder buttons in the order the cylinders fire.
 * The order array has a fixed length, and lastIndex marks its last filled slot. AddCylinder,
 * Delete and Clear move that mark; after each change, UpdateButtons disables buttons for cylinders
 * already used or beyond the count, and UpdateText shows the filled part as a dash-joined,
 * one-based list. OK closes the dialog only once every slot is filled, after which the caller
 * reads the FiringOrder property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Velbebex;
using Velbebex.Automotive;

using MelnoZa.Common.Properties;

internal class CustomFiringOrderForm : Form
{
    /// <summary>
    /// Holds zero-based cylinder numbers; only the first lastIndex + 1 entries count, and entries
    /// past that may be stale after Delete or Clear.
    /// </summary>
    private readonly int[] order;

    /// <summary>
    /// -1 means nothing has been entered yet.
    /// </summary>
    private int lastIndex = -1;

    private IContainer components;

    private Button buttonCyl1;

    private Button buttonCyl2;

    private Button buttonCyl3;

    private Button buttonCyl4;

    private Button buttonCyl5;

    private Button buttonCyl6;

    private Button buttonCyl7;

    private Button buttonCyl8;

    private GroupBox groupBox1;

    private FlowLayoutPanel flowLayoutPanel1;

    private Button buttonCyl9;

    private Button buttonCyl10;

    private Button buttonCyl11;

    private Button buttonCyl12;

    private TextBox textBoxFiringOrder;

    private Button buttonDelete;

    private Button buttonClear;

    private Button buttonOK;

    private Button buttonCancel;

    public CustomFiringOrderForm(int cylinderCount, FiringOrder firingOrder)
    {
        InitializeComponent();
        if (firingOrder != null)
        {
            // An existing order fixes the array length regardless of cylinderCount and counts as
            // fully entered.
            order = firingOrder.ToArray();
            lastIndex = order.Length - 1;
        }
        else
        {
            order = new int[cylinderCount];
            lastIndex = -1;
        }
        UpdateButtons();
        UpdateText();
    }

    public FiringOrder FiringOrder
    {
        get
        {
            // Any exception from the FiringOrder constructor is turned into a null result.
            try
            {
                return new FiringOrder(order);
            }
            catch (Exception)
            {
                return null;
            }
        }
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

    /// <summary>
    /// Searches only the first count entries, which is how stale values past lastIndex are ignored.
    /// </summary>
    protected static bool Contains(int[] values, int count, int value)
    {
        for (int x = 0; x < count; x++)
        {
            if (values[x] == value)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one to each value for display: {0, 2, 3, 1} with count 4 gives "1-3-4-2", and count 0
    /// gives an empty string.
    /// </summary>
    protected static string FormatOrder(int[] values, int count)
    {
        if (count <= 0)
        {
            return string.Empty;
        }
        string x = (values[0] + 1).ToString();
        for (int z = 1; z < count; z++)
        {
            x = string.Concat(x, '-', (values[z] + 1).ToString());
        }
        return x;
    }

    protected void AddCylinder(int cylinder)
    {
        // There is room while lastIndex is below the last slot; a duplicate or a full order shows
        // a message and leaves the order unchanged.
        if (lastIndex < order.Length - 1)
        {
            if (Contains(order, lastIndex + 1, cylinder))
            {
                string x = Resources.CustomFiringOrderForm_AlreadyExInFiring;
                int number = cylinder + 1;
                MessageBox.Show(string.Format(x, number.ToString()));
            }
            else
            {
                lastIndex++;
                order[lastIndex] = cylinder;
                UpdateButtons();
            }
        }
        else
        {
            MessageBox.Show(Resources.Message_TooManyCylinders);
        }
        UpdateText();
    }

    protected void UpdateText()
    {
        textBoxFiringOrder.Text = FormatOrder(order, lastIndex + 1);
    }

    protected void UpdateButtons()
    {
        int count = order.Length;
        // Button n is enabled only when n is within the cylinder count and not yet entered. With
        // four cylinders and {0, 2} entered, only the buttons for cylinders 2 and 4 stay enabled.
        buttonCyl1.Enabled = count > 0 && !Contains(order, lastIndex + 1, 0);
        buttonCyl2.Enabled = count > 1 && !Contains(order, lastIndex + 1, 1);
        buttonCyl3.Enabled = count > 2 && !Contains(order, lastIndex + 1, 2);
        buttonCyl4.Enabled = count > 3 && !Contains(order, lastIndex + 1, 3);
        buttonCyl5.Enabled = count > 4 && !Contains(order, lastIndex + 1, 4);
        buttonCyl6.Enabled = count > 5 && !Contains(order, lastIndex + 1, 5);
        buttonCyl7.Enabled = count > 6 && !Contains(order, lastIndex + 1, 6);
        buttonCyl8.Enabled = count > 7 && !Contains(order, lastIndex + 1, 7);
        buttonCyl9.Enabled = count > 8 && !Contains(order, lastIndex + 1, 8);
        buttonCyl10.Enabled = count > 9 && !Contains(order, lastIndex + 1, 9);
        buttonCyl11.Enabled = count > 10 && !Contains(order, lastIndex + 1, 10);
        buttonCyl12.Enabled = count > 11 && !Contains(order, lastIndex + 1, 11);
    }

    private void buttonClear_Click(object sender, EventArgs e)
    {
        // Clearing only resets the mark; old values remain in the array but fall outside the
        // searched and displayed range.
        lastIndex = -1;
        UpdateButtons();
        textBoxFiringOrder.Text = FormatOrder(order, lastIndex + 1);
    }

    private void buttonDelete_Click(object sender, EventArgs e)
    {
        // The guard keeps lastIndex from dropping below -1 when Delete is pressed on an empty
        // order.
        if (lastIndex >= 0)
        {
            lastIndex--;
        }
        UpdateButtons();
        textBoxFiringOrder.Text = FormatOrder(order, lastIndex + 1);
    }

    private void buttonCyl1_Click(object sender, EventArgs e)
    {
        AddCylinder(0);
    }

    private void buttonCyl2_Click(object sender, EventArgs e)
    {
        AddCylinder(1);
    }

    private void buttonCyl3_Click(object sender, EventArgs e)
    {
        AddCylinder(2);
    }

    private void buttonCyl4_Click(object sender, EventArgs e)
    {
        AddCylinder(3);
    }

    private void buttonCyl5_Click(object sender, EventArgs e)
    {
        AddCylinder(4);
    }

    private void buttonCyl6_Click(object sender, EventArgs e)
    {
        AddCylinder(5);
    }

    private void buttonCyl7_Click(object sender, EventArgs e)
    {
        AddCylinder(6);
    }

    private void buttonCyl8_Click(object sender, EventArgs e)
    {
        AddCylinder(7);
    }

    private void buttonCyl9_Click(object sender, EventArgs e)
    {
        AddCylinder(8);
    }

    private void buttonCyl10_Click(object sender, EventArgs e)
    {
        AddCylinder(9);
    }

    private void buttonCyl11_Click(object sender, EventArgs e)
    {
        AddCylinder(10);
    }

    private void buttonCyl12_Click(object sender, EventArgs e)
    {
        AddCylinder(11);
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        // Accepts only when lastIndex is the last slot; with a zero-length order, -1 already
        // satisfies this.
        if (order.Length - lastIndex != 1)
        {
            MessageBox.Show(Resources.Message_TooLessCylinders);
            return;
        }
        base.DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Texts, sizes and positions come from the form's resources through ApplyResources. Cancel
    /// carries DialogResult.Cancel and is the form's CancelButton, so it closes the form without
    /// code. OK has no preset result, so its click handler can refuse an incomplete order.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager x = new ComponentResourceManager(typeof(CustomFiringOrderForm));
        buttonCyl1 = new Button();
        buttonCyl2 = new Button();
        buttonCyl3 = new Button();
        buttonCyl4 = new Button();
        buttonCyl5 = new Button();
        buttonCyl6 = new Button();
        buttonCyl7 = new Button();
        buttonCyl8 = new Button();
        groupBox1 = new GroupBox();
        flowLayoutPanel1 = new FlowLayoutPanel();
        buttonCyl9 = new Button();
        buttonCyl10 = new Button();
        buttonCyl11 = new Button();
        buttonCyl12 = new Button();
        textBoxFiringOrder = new TextBox();
        buttonDelete = new Button();
        buttonClear = new Button();
        buttonOK = new Button();
        buttonCancel = new Button();
        groupBox1.SuspendLayout();
        flowLayoutPanel1.SuspendLayout();
        SuspendLayout();
        x.ApplyResources(buttonCyl1, "buttonCyl1");
        buttonCyl1.Name = "buttonCyl1";
        buttonCyl1.UseVisualStyleBackColor = true;
        buttonCyl1.Click += new EventHandler(buttonCyl1_Click);
        x.ApplyResources(buttonCyl2, "buttonCyl2");
        buttonCyl2.Name = "buttonCyl2";
        buttonCyl2.UseVisualStyleBackColor = true;
        buttonCyl2.Click += new EventHandler(buttonCyl2_Click);
        x.ApplyResources(buttonCyl3, "buttonCyl3");
        buttonCyl3.Name = "buttonCyl3";
        buttonCyl3.UseVisualStyleBackColor = true;
        buttonCyl3.Click += new EventHandler(buttonCyl3_Click);
        x.ApplyResources(buttonCyl4, "buttonCyl4");
        buttonCyl4.Name = "buttonCyl4";
        buttonCyl4.UseVisualStyleBackColor = true;
        buttonCyl4.Click += new EventHandler(buttonCyl4_Click);
        x.ApplyResources(buttonCyl5, "buttonCyl5");
        buttonCyl5.Name = "buttonCyl5";
        buttonCyl5.UseVisualStyleBackColor = true;
        buttonCyl5.Click += new EventHandler(buttonCyl5_Click);
        x.ApplyResources(buttonCyl6, "buttonCyl6");
        buttonCyl6.Name = "buttonCyl6";
        buttonCyl6.UseVisualStyleBackColor = true;
        buttonCyl6.Click += new EventHandler(buttonCyl6_Click);
        x.ApplyResources(buttonCyl7, "buttonCyl7");
        buttonCyl7.Name = "buttonCyl7";
        buttonCyl7.UseVisualStyleBackColor = true;
        buttonCyl7.Click += new EventHandler(buttonCyl7_Click);
        x.ApplyResources(buttonCyl8, "buttonCyl8");
        buttonCyl8.Name = "buttonCyl8";
        buttonCyl8.UseVisualStyleBackColor = true;
        buttonCyl8.Click += new EventHandler(buttonCyl8_Click);
        x.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Controls.Add(flowLayoutPanel1);
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        x.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
        flowLayoutPanel1.Controls.Add(buttonCyl1);
        flowLayoutPanel1.Controls.Add(buttonCyl2);
        flowLayoutPanel1.Controls.Add(buttonCyl3);
        flowLayoutPanel1.Controls.Add(buttonCyl4);
        flowLayoutPanel1.Controls.Add(buttonCyl5);
        flowLayoutPanel1.Controls.Add(buttonCyl6);
        flowLayoutPanel1.Controls.Add(buttonCyl7);
        flowLayoutPanel1.Controls.Add(buttonCyl8);
        flowLayoutPanel1.Controls.Add(buttonCyl9);
        flowLayoutPanel1.Controls.Add(buttonCyl10);
        flowLayoutPanel1.Controls.Add(buttonCyl11);
        flowLayoutPanel1.Controls.Add(buttonCyl12);
        flowLayoutPanel1.Name = "flowLayoutPanel1";
        x.ApplyResources(buttonCyl9, "buttonCyl9");
        buttonCyl9.Name = "buttonCyl9";
        buttonCyl9.UseVisualStyleBackColor = true;
        buttonCyl9.Click += new EventHandler(buttonCyl9_Click);
        x.ApplyResources(buttonCyl10, "buttonCyl10");
        buttonCyl10.Name = "buttonCyl10";
        buttonCyl10.UseVisualStyleBackColor = true;
        buttonCyl10.Click += new EventHandler(buttonCyl10_Click);
        x.ApplyResources(buttonCyl11, "buttonCyl11");
        buttonCyl11.Name = "buttonCyl11";
        buttonCyl11.UseVisualStyleBackColor = true;
        buttonCyl11.Click += new EventHandler(buttonCyl11_Click);
        x.ApplyResources(buttonCyl12, "buttonCyl12");
        buttonCyl12.Name = "buttonCyl12";
        buttonCyl12.UseVisualStyleBackColor = true;
        buttonCyl12.Click += new EventHandler(buttonCyl12_Click);
        x.ApplyResources(textBoxFiringOrder, "textBoxFiringOrder");
        textBoxFiringOrder.BackColor = SystemColors.Window;
        textBoxFiringOrder.BorderStyle = BorderStyle.FixedSingle;
        textBoxFiringOrder.Name = "textBoxFiringOrder";
        textBoxFiringOrder.ReadOnly = true;
        x.ApplyResources(buttonDelete, "buttonDelete");
        buttonDelete.Name = "buttonDelete";
        buttonDelete.UseVisualStyleBackColor = true;
        buttonDelete.Click += new EventHandler(buttonDelete_Click);
        x.ApplyResources(buttonClear, "buttonClear");
        buttonClear.Name = "buttonClear";
        buttonClear.UseVisualStyleBackColor = true;
        buttonClear.Click += new EventHandler(buttonClear_Click);
        x.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Name = "buttonOK";
        buttonOK.UseVisualStyleBackColor = true;
        buttonOK.Click += new EventHandler(buttonOK_Click);
        buttonCancel.DialogResult = DialogResult.Cancel;
        x.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Name = "buttonCancel";
        buttonCancel.UseVisualStyleBackColor = true;
        x.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        ControlBox = false;
        Controls.Add(buttonCancel);
        Controls.Add(buttonOK);
        Controls.Add(buttonClear);
        Controls.Add(buttonDelete);
        Controls.Add(textBoxFiringOrder);
        Controls.Add(groupBox1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CustomFiringOrderForm";
        ShowInTaskbar = false;
        groupBox1.ResumeLayout(false);
        flowLayoutPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
