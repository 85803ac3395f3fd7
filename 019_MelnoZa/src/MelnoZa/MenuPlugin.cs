/*
 * Shows a splash screen as a plugin control and collects no data. The constructor turns on user
 * painting and double buffering so that OnPaint does all the drawing. On each paint, OnPaint fills
 * the client area with a hex colour read from the resources, then draws the "splash" image centred
 * on top. Control returns the instance itself, and the probe error message is always empty.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using Velbebex.Devices;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.Dal.DeviceProbes;
using MelnoZa.Properties;

using MelnoZa.Common;

namespace MelnoZa
{
    /// <summary>
    /// Plugin whose only visible output is what OnPaint draws; StopCollecting does nothing because
    /// nothing is collected.
    /// </summary>
    public class MenuPlugin : MelnoZaPlugin
    {
        /// <summary>
        /// Removed from the start of the colour string, so "0xFF8800" and "FF8800" parse alike.
        /// </summary>
        const string hexPrefix = "0x";

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        IContainer components;

        internal MenuPlugin(MenuPluginDescriptor plugInDescriptor)
            : base(plugInDescriptor)
        {
            Tracer.WriteLine(TraceLevel.Info, "MenuPlugin.MenuPlugin()", true);

            // With UserPaint and AllPaintingInWmPaint the background is not erased separately, so
            // OnPaint paints every pixel; the buffer stops the fill and the image from flickering
            // in turn.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;

            InitializeComponent();

        }

        public override Control Control
        {
            // The host embeds this same instance, since the plugin is itself the control.
            get { return this; }
        }

        public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter)
        {
            return String.Empty;
        }


        protected override void StopCollecting()
        {
        }


        protected override void OnPaint(PaintEventArgs args)
        {
            var g = args.Graphics;
            // The image is loaded again on every paint and disposed when the block ends.
            using (Image background = AppResources.GetImage("splash"))
            {
                string backColor = AppResources.GetString("splash_back_color", true, false);
                // NumberStyles.HexNumber rejects a leading "0x", so the prefix is stripped first,
                // in any letter case.
                if (backColor.StartsWith(hexPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    backColor = backColor.Substring(hexPrefix.Length);
                }
                // An empty or non-hex resource string makes int.Parse throw here, during painting.
                int rgbValue = int.Parse(backColor, System.Globalization.NumberStyles.HexNumber);
                // Only the low 24 bits are used and alpha stays opaque; "FF8800" gives 0xFF8800,
                // so red 255, green 136, blue 0.
                using (Brush brush = new SolidBrush(Color.FromArgb((rgbValue & 0xFF0000) >> 16, (rgbValue & 0xFF00) >> 8, (rgbValue & 0xFF))))
                {
                    g.FillRectangle(brush, ClientRectangle);
                }
                // Centres the image; for a width of 641 and a 400-pixel image, (241)/2 = 120.5
                // rounds to even, giving 120. A larger image gets a negative offset and is
                // clipped.
                Rectangle bgRect = new Rectangle((int)Math.Round((ClientSize.Width - background.Width) / 2d), (int)Math.Round((ClientRectangle.Bottom - background.Height) / 2d), background.Width, background.Height);
                g.DrawImage(background, bgRect);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only on an explicit Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MenuPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Name = "MenuPlugin";
            this.Size = new System.Drawing.Size(641, 319);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
