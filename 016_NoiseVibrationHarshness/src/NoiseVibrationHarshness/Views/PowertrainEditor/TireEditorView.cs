/*
 * A Windows Forms user control that shows one tire: a heading label for front or rear, a tyre text
 * box bound to the view model's Tire, and a label bound to its DiameterText. All bindings go
 * through one BindingSource, whose data source the DataContext setter replaces. The text box's
 * validity changes are re-raised from this control, with the control itself as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    public class TireEditorView : UserControl
    {
        #region - Initialization -

        public TireEditorView()
        {
            InitializeComponent();

            txtTire.IsValidChanged += OnIsValidChanged;
        }

        #endregion

        #region - Events -

        public event EventHandler IsValidChanged;

        #endregion

        #region - Properties -

        /// <summary>
        /// Assigning a view model rebinds both the diameter label and the tyre text box at once
        /// through the shared BindingSource.
        /// </summary>
        public TireEditorViewModel DataContext
        {
            private get { return (TireEditorViewModel)bindingSource.DataSource; }
            set { bindingSource.DataSource = value; }
        }

        [Category("Appearance")]
        public ContentAlignment TextAlign
        {
            get
            {
                return lblTireName.TextAlign;
            }
            set
            {
                lblTireName.TextAlign = value;

                // The heading's alignment sets the column for the other two controls. Any left,
                // center or right variant puts the diameter label at the top of that column and
                // gives the text box that horizontal alignment; for example, BottomRight gives
                // TopRight and Right.
                switch (value)
                {
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.TopLeft:
                        lblTireDiameter.TextAlign = ContentAlignment.TopLeft;
                        txtTire.TextAlign = HorizontalAlignment.Left;
                        break;

                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.TopCenter:
                        lblTireDiameter.TextAlign = ContentAlignment.TopCenter;
                        txtTire.TextAlign = HorizontalAlignment.Center;
                        break;

                    case ContentAlignment.BottomRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.TopRight:
                        lblTireDiameter.TextAlign = ContentAlignment.TopRight;
                        txtTire.TextAlign = HorizontalAlignment.Right;
                        break;
                }
            }
        }

        [Category("Tire")]
        [Bindable(true)]
        public bool IsRear
        {
            get { return isRearValue; }
            set
            {
                isRearValue = value;
                // Only this setter changes the heading, so the designer's default text stays until
                // IsRear is assigned.
                lblTireName.Text = value ? Resources.TiresRear : Resources.TiresFront;
            }
        }

        [Category("Appearance")]
        [Bindable(true)]
        public bool ReadOnly
        {
            get { return txtTire.ReadOnly; }
            set { txtTire.ReadOnly = value; }
        }

        public bool IsValid => txtTire.IsValid;

        #endregion

        #region - Methods -

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region - Private -

        private bool isRearValue;

        private IContainer components;
        private Label lblTireDiameter;
        private Label lblTireName;
        private TyreSelectionTextBox txtTire;
        private BindingSource bindingSource;
        private ErrorProvider errorProvider;

        /// <summary>
        /// Designer-style setup. The error provider is handed to the text box so its validation
        /// errors show beside this control. The BindingSource starts with the view model type so
        /// that the bindings can resolve before a model is assigned.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            lblTireDiameter = new Label();
            lblTireName = new Label();
            errorProvider = new ErrorProvider(components);
            txtTire = new TyreSelectionTextBox();
            bindingSource = new BindingSource(components);
            ((ISupportInitialize)errorProvider).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            SuspendLayout();
            //
            // lblTireDiameter
            //
            lblTireDiameter.BackColor = Color.Transparent;
            lblTireDiameter.DataBindings.Add(new Binding("Text", bindingSource, "DiameterText", true));
            lblTireDiameter.ImeMode = ImeMode.NoControl;
            lblTireDiameter.Location = new Point(8, 128);
            lblTireDiameter.Margin = new Padding(8, 0, 8, 0);
            lblTireDiameter.Name = "lblTireDiameter";
            lblTireDiameter.Size = new Size(258, 62);
            lblTireDiameter.TabIndex = 65;
            lblTireDiameter.Text = "Loading";
            //
            // lblTireName
            //
            lblTireName.BackColor = Color.Transparent;
            lblTireName.ImeMode = ImeMode.NoControl;
            lblTireName.Location = new Point(8, 12);
            lblTireName.Margin = new Padding(8, 0, 8, 0);
            lblTireName.Name = "lblTireName";
            lblTireName.Size = new Size(258, 62);
            lblTireName.TabIndex = 63;
            lblTireName.Text = "Front Tires";
            lblTireName.TextAlign = ContentAlignment.BottomLeft;
            //
            // errorProvider
            //
            errorProvider.ContainerControl = this;
            //
            // txtTire
            //
            txtTire.DataBindings.Add(new Binding("Tyre", bindingSource, "Tire", true));
            txtTire.ErrorProvider = errorProvider;
            txtTire.Location = new Point(14, 81);
            txtTire.Margin = new Padding(8, 7, 54, 7);
            txtTire.Name = "txtTire";
            txtTire.Size = new Size(246, 38);
            txtTire.TabIndex = 64;
            txtTire.Text = "225/40R18";
            txtTire.Tyre = null;
            //
            // bindingSource
            //
            bindingSource.DataSource = typeof(TireEditorViewModel);
            //
            // TireEditorView
            //
            AutoScaleDimensions = new SizeF(16F, 31F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lblTireDiameter);
            Controls.Add(lblTireName);
            Controls.Add(txtTire);
            Margin = new Padding(8, 7, 8, 7);
            Name = "TireEditorView";
            Size = new Size(320, 210);
            ((ISupportInitialize)errorProvider).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #region - Event Handling -

        private void OnIsValidChanged(object sender, EventArgs e)
        {
            IsValidChanged?.Invoke(this, e);
        }

        #endregion
        #endregion
    }
}
