/*
 * Provides a button that shows the selected firing order and, when clicked, opens a borderless
 * pop-up listing the standard orders for the current cylinder count plus a Custom entry. Picking a
 * standard entry sets the button's FiringOrder, which updates its text and raises
 * FiringOrderChanged. Custom opens CustomFiringOrderForm modally and applies its result only when
 * that dialog returns OK. The pop-up closes after a choice or when it loses activation, except
 * while the custom dialog is open, which it tracks with a flag.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Automotive;
using MelnoZa.Common.Properties;

using drawingAssembly = System.Drawing;

namespace IgnitionAnalyser.Controls
{
    public class SelectFiringOrder : Button
    {
        /// <summary>
        /// The first entry of each list is the order applied whenever CylinderCount changes.
        /// </summary>
        private readonly static FiringOrder[] threeCylList = { FiringOrder.InlineThreeCyl_123, FiringOrder.ThreeCyl_132 };
        private readonly static FiringOrder[] fourCylList = { FiringOrder.InlineFourCyl_1342, FiringOrder.FlatFourCyl_1432 };
        private readonly static FiringOrder[] fiveCylList = { FiringOrder.InlineFiveCyl_12453 };
        private readonly static FiringOrder[] sixCylList = { FiringOrder.InlineSixCyl_153624, FiringOrder.VSixCyl_163524 };
        private readonly static FiringOrder[] eightCylList = { FiringOrder.VEightCyl_15487263, FiringOrder.InlineEight_16258374 };
        private readonly static FiringOrder[] tenCylList = { FiringOrder.VTenCyl1_1_10_94365872, FiringOrder.VTenCyl2_165_10_273849 };
        private readonly static FiringOrder[] twelveCylList = { FiringOrder.V12Cyl_175_11_396_12_284_10 };
        /// <summary>
        /// Indexed by cylinder count; null marks a count with no standard list, for which the
        /// pop-up offers only the Custom entry.
        /// </summary>
        private readonly static FiringOrder[][] ordersByCylinderCount = {
            null, null, null, threeCylList, fourCylList, fiveCylList, sixCylList,
            null, eightCylList, null, tenCylList, null, twelveCylList
        };
        /// <summary>
        /// Starts at 0, whose slot in ordersByCylinderCount is null, so the pop-up offers only
        /// Custom until a count is set.
        /// </summary>
        private int cylCount;
        private FiringOrder firingOrder;
        private EventHandler firingOrderChanged;
        /// <summary>
        /// constructor
        /// </summary>
        public SelectFiringOrder()
        {
            // Sets the button text to the default four-cylinder order, while cylCount stays 0.
            firingOrder = FiringOrder.InlineFourCyl_1342;
            OnFiringOrderChanged(this, null);
        }

        /// <summary>
        /// Event which fires when the selected firing order is changed
        /// </summary>
        public event EventHandler FiringOrderChanged
        {
            add
            {
                // Delegates are immutable, so += builds a new one. CompareExchange stores it only
                // if no other thread replaced the field since it was read; otherwise the loop
                // rereads and retries.
                while (true)
                {
                    EventHandler original = firingOrderChanged;
                    EventHandler updated = original;
                    updated += value;
                    EventHandler found = System.Threading.Interlocked.CompareExchange(ref firingOrderChanged, updated, original);
                    if (found == original)
                    {
                        break;
                    }
                }
            }
            remove
            {
                while (true)
                {
                    // Same retry loop as add, removing the handler instead.
                    EventHandler original = firingOrderChanged;
                    EventHandler updated = original;
                    updated -= value;
                    EventHandler found = System.Threading.Interlocked.CompareExchange(ref firingOrderChanged, updated, original);
                    if (found == original)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the current cylinder count (changing the cylinder count will reset the firing order to the first specified list)
        /// </summary>
        public int CylinderCount
        {
            get { return cylCount; }
            set
            {
                if (cylCount != value)
                {
                    cylCount = value;
                    // The value must index a non-null list, so only 3, 4, 5, 6, 8, 10 or 12 fit;
                    // assigning 6, for example, selects InlineSixCyl_153624.
                    FiringOrder = ordersByCylinderCount[cylCount][0];
                }
            }
        }

        /// <summary>
        /// Get or set the current firing order
        /// </summary>
        public FiringOrder FiringOrder
        {
            get { return firingOrder; }
            set
            {
                // An unchanged value raises no event.
                if (firingOrder != value)
                {
                    firingOrder = value;
                    OnFiringOrderChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Get the current firing order as a string
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, "SelectFiringOrder.OnClick()", true);
            // The anchor is the screen point at the button's bottom-left corner.
            Point p = this.PointToScreen(new Point(0, 0));
            p.Y += Height;
            // A null slot becomes an empty array, so the pop-up shows only Custom. The form is
            // shown modelessly and closes itself.
            SelectFiringOrderForm form = new SelectFiringOrderForm(this, p, this.Size, ordersByCylinderCount[cylCount] ?? new FiringOrder[0], firingOrder);
            form.Show();
        }

        protected virtual void OnFiringOrderChanged(object sender, EventArgs args)
        {
            try
            {
                // The text is updated before handlers run, and any exception from ToString or a
                // handler is swallowed after the stored order has already changed.
                base.Text = firingOrder.ToString();
                if (firingOrderChanged != null)
                {
                    firingOrderChanged(sender, args);
                }
            }
            catch (Exception) { }
        }
    }
}

internal class SelectFiringOrderForm : Form
{ 
    /// <summary>
    /// Receives the chosen order through its FiringOrder setter and supplies the cylinder count for
    /// the custom dialog.
    /// </summary>
    private readonly IgnitionAnalyser.Controls.SelectFiringOrder owner;

    private readonly Button customButton;

    /// <summary>
    /// Each button's TabIndex equals its index here, which the click handler uses to look up the
    /// matching order.
    /// </summary>
    private readonly Button[] firingOrderButtons;

    private readonly Velbebex.Automotive.FiringOrder[] firingOrders;

    /// <summary>
    /// Passed as the starting order to the custom dialog and updated when that dialog returns OK.
    /// </summary>
    private Velbebex.Automotive.FiringOrder customFiringOrder;

    private drawingAssembly.Size formSize;

    private System.ComponentModel.IContainer components;

    private bool closeOnDeactivate = true;

    public SelectFiringOrderForm(IgnitionAnalyser.Controls.SelectFiringOrder parent, drawingAssembly.Point pos, drawingAssembly.Size size, Velbebex.Automotive.FiringOrder[] firingOrders, Velbebex.Automotive.FiringOrder deviceFiringOrder)
	{
        this.InitializeComponent();
        owner = parent;
        this.firingOrders = firingOrders;
        // One button height per standard order plus one for Custom; with two orders and a 23-pixel
        // button, the pop-up is 69 pixels high.
        formSize = new drawingAssembly.Size(size.Width, (firingOrders.Length + 1) * size.Height);
        // Moving up by the full height puts the pop-up's bottom edge at the button's bottom edge,
        // so it covers the button and extends above it.
        pos.Y -= formSize.Height;
        this.Location = pos;

        SuspendLayout();
        firingOrderButtons = new Button[firingOrders.Length];
        for (int x = 0; x < firingOrders.Length; x++)
        {
            firingOrderButtons[x] = new Button
            {
                Name = "button" + x.ToString(),
                Location = new drawingAssembly.Point(0, x * size.Height),
                Size = size,
                TabIndex = x,
                Text = firingOrders[x].ToString(),
                UseVisualStyleBackColor = true
            };
            firingOrderButtons[x].Click += new EventHandler(firingOrderButton_Click);
            Controls.Add(firingOrderButtons[x]);
            firingOrderButtons[x].BackColor = drawingAssembly.Color.FromKnownColor(drawingAssembly.KnownColor.Control);
            if (firingOrders[x] == deviceFiringOrder)
            {
                firingOrderButtons[x].Focus();
            }
        }
        customButton = new Button
        {
            Name = "customButton",
            Location = new drawingAssembly.Point(0, firingOrders.Length * size.Height),
            Size = size,
            TabIndex = firingOrders.Length,
            Text = Resources.Caption_Custom,
            UseVisualStyleBackColor = true
        };
        customButton.Click += new EventHandler(customButton_Click);
        Controls.Add(customButton);
        customButton.BackColor = drawingAssembly.Color.FromKnownColor(drawingAssembly.KnownColor.Control);
        ResumeLayout(false);
	}

    protected override void OnClientSizeChanged(EventArgs e)
    {
        base.OnClientSizeChanged(e);
        // Resetting only when the size differs stops the re-entered call from looping.
        if (ClientSize != formSize)
        {
          ClientSize = formSize;
        }
    }

    /// <summary>
    /// While the custom dialog is open, closeOnDeactivate is false so losing focus to that dialog does not
    /// close this pop-up underneath it.
    /// </summary>
    protected override void OnDeactivate(EventArgs e)
    {
        // Otherwise, deactivation closes the pop-up without changing the owner's order.
        if (closeOnDeactivate)
            Close();
        
    }

    private void firingOrderButton_Click(object sender, EventArgs e)
    {
        // Setting the owner's order raises its change event before the pop-up closes.
        owner.FiringOrder = firingOrders[((Button)sender).TabIndex];
        Close();
    }

    private void customButton_Click(object sender, EventArgs e)
    {
        closeOnDeactivate = false;
        CustomFiringOrderForm customForm = new CustomFiringOrderForm(owner.CylinderCount, customFiringOrder);
        // ShowDialog blocks until the custom dialog closes, and that dialog's OK succeeds only
        // with every cylinder entered.
        if (customForm.ShowDialog(owner) == DialogResult.OK)
        {
            owner.FiringOrder = customFiringOrder = customForm.FiringOrder;
        }
        // The flag is restored before closing, and Close runs whatever the dialog returned.
        closeOnDeactivate = true;
        Close();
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
    /// The client size here is a placeholder: formSize, set in the constructor, is enforced
    /// whenever the client size changes. The manual start position lets the constructor's Location
    /// take effect.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        ClientSize = new drawingAssembly.Size(73, 92);
        FormBorderStyle = FormBorderStyle.None;
        Name = "SelectFiringOrderForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        ResumeLayout(false);
    }
}
