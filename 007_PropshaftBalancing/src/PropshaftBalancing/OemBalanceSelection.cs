/*
 * Runs a modal chooser that walks the user down a tree of balancing categories, one level at a
 * time as a column of buttons, until a balance configuration is picked and left in Config. Each
 * rendered level is pushed on a back stack, and a Cancel-result close with more than one level
 * stacked re-renders the previous level instead of closing. An advanced category may demand a
 * password and closes with Retry. A plain category may warn, then shows its configurations and
 * subcategories. A configuration either runs the setup wizard, when the PropshaftWizard feature is
 * on, or closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Security;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using PropshaftBalancing.Wizard;
using Velbebex;
using Velbebex.Devices;
using Velbebex.Common;

namespace PropshaftBalancing
{
    public class OemBalanceSelection : Form, IBalanceDialog
    {
        readonly IConverterChanged _plugin;
        readonly GenericBalancingUI _genericBalancingUi;
        /// <summary>
        /// Each entry is one rendered level, pushed by Renderlist; the top entry is the level on
        /// screen, and OnFormClosing pops it to step back.
        /// </summary>
        readonly Stack<IEnumerable<IHasDescription>> _backStack = new Stack<IEnumerable<IHasDescription>>();
        /// <summary>
        /// Set only while the setup wizard is showing, so Cancel can close the wizard as well.
        /// </summary>
        BalanceSetupWizard _wizard;
        IBalanceConfig m_config;
        IContainer components;
        TableLayoutPanel _mainTableLayout;

        public OemBalanceSelection(IEnumerable<BalancingCategory> categories, GenericBalancingUI genericBalancingUi, IBalanceConfig previousConfig,  IConverterChanged plugin = null)
        {
            _plugin = plugin;
            _genericBalancingUi = genericBalancingUi;
            // Config starts as the previous configuration; a configuration click replaces it, and
            // an advanced category's defaults fill it only while it is null.
            Config = previousConfig;
            InitializeComponent();
            Renderlist(ConvertToBase(categories));
        }

        public IBalanceConfig Config
        {
            get { return m_config; }
            private set { m_config = value; }
        }

        public void Cancel()
        {
            if (_wizard != null) _wizard.Close();
            DialogResult = DialogResult.Cancel;
            Close();
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Example: with top level A and then category B rendered, a Cancel close pops B, pops
            // A and re-renders A, which pushes A again. With only A stacked the form closes.
            // Cancel() takes the same path.
            if (DialogResult == DialogResult.Cancel && _backStack.Count > 1)
            {
                _backStack.Pop();  // This will discard whatever has been pushed for the "current" level by Renderlist()
                var previous = _backStack.Pop();  // This will pull what was pushed on the PREVIOUS level by Renderlist()
                if (previous != null)
                {
                    Renderlist(previous);
                    e.Cancel = true;  // This cancels the close operation
                    return;
                }
            }

            _backStack.Clear();  // Otherwise this will orphan a whole bunch of stuff on hte _backStack and cause a slow memory leak
            base.OnFormClosing(e);
        }

        private static IEnumerable<IHasDescription> ConvertToBase<T>(IEnumerable<T> l) where T : IHasDescription
        {
            foreach (var v in l)
            {
                yield return v;
            }
        }

        /// <summary>
        /// Yields all of l, then all of m, so a category's configurations are listed above its
        /// subcategories.
        /// </summary>
        private static IEnumerable<IHasDescription> ConvertToBase<T, T1>(IEnumerable<T> l, IEnumerable<T1> m) where T: IHasDescription where T1: IHasDescription
        {
            foreach (var v in l)
            {
                yield return v;
            }
            foreach (var v in m)
            {
                yield return v;
            }
        }

        /// <summary>
        /// Splits on line feeds, turns carriage returns into spaces, trims each line and rejoins
        /// with Environment.NewLine, keeping a trailing newline: "A\r\nB" becomes A, newline, B,
        /// newline.
        /// </summary>
        static string CleanupDescription(string description)
        {
            var cleaned = string.Empty;
            foreach (var line in description.Split('\n'))
            {
                cleaned += line.Replace('\r', ' ').Trim() + Environment.NewLine;
            }

            return cleaned;
        }

        void Renderlist(IEnumerable<IHasDescription> level)
        {
            List<IHasDescription> asList = new List<IHasDescription>(level);
            _backStack.Push(asList);

            _mainTableLayout.Controls.Clear();
            _mainTableLayout.RowStyles.Clear();
            _mainTableLayout.RowCount = 0;

            int i = 0;

            foreach (var l in asList)
            {
                var category = l;
                // The description is tried as a resource key; a blank lookup result falls back to
                // the raw description.
                var description = AppResources.GetString(category.Description, true, false);
                if (string.IsNullOrWhiteSpace(description)) description = category.Description;

                // The first button gets a 10-pixel top margin and later ones 5. Tag carries the
                // item so the click handler can tell advanced categories, categories and
                // configurations apart.
                var btn = new Button
                {
                    Text = CleanupDescription(description),
                    Size = new Size(200, 60),
                    Margin = new Padding(10, (i == 0 ? 10 : 5), 10, 5),
                    Tag = l
                };
                if (category.ImageBytes != null && category.ImageBytes.Length > 0)
                {
                    btn.Image = new Bitmap(new MemoryStream(category.ImageBytes));
                    btn.ImageAlign = ContentAlignment.MiddleRight;
                    btn.TextAlign = ContentAlignment.MiddleLeft;
                    btn.Padding = new Padding(0, btn.Padding.Top, btn.Padding.Right, btn.Padding.Bottom);
                }
                btn.Click += CategoryButtonClicked;
                _mainTableLayout.Controls.Add(btn, 0, i);
                _mainTableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                ++i;
            }
            
            // A Cancel button is appended below the items of every level and becomes the form's
            // CancelButton, so Escape triggers it as well.
            var cancel = new Button
            {
                Text = MelnoZa.Common.Properties.Resources.Caption_Cancel,
                Size = new Size(100, 30),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Margin = new Padding(10)
            };
            CancelButton = cancel;
            _mainTableLayout.Controls.Add(cancel, 0, i);
            _mainTableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            ++i;
        }

        void CategoryButtonClicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                AdvancedCategory advanced = btn.Tag as AdvancedCategory;
                if (advanced != null)
                {
                    var password = advanced.Password;
                    // A null or empty password skips the prompt; otherwise the typed text must
                    // match exactly, case included. Cancelling or a wrong password leaves the same
                    // level on screen.
                    if (!string.IsNullOrEmpty(password))
                    {
                        var input = PasswordInputBox.Show(
                            this,
                            MelnoZa.Common.Properties.Resources.Please_enter_the_password,
                            MelnoZa.Common.Properties.Resources.Password_Required);

                        if (input.ReturnCode == DialogResult.Cancel)
                        {
                            return;
                        }

                        if (!input.Text.Equals(password))
                        {
                            MessageBox.Show(this, MelnoZa.Common.Properties.Resources.Incorrect_Password, Velbebex.Common.Properties.Resources.CommonTerms_Error, MessageBoxButtons.OK);
                            return;
                        }
                    }
                    // Defaults are used only when no configuration exists yet, so a previous
                    // configuration passed to the constructor is kept.
                    if (advanced.Defaults != null && Config == null)
                    {
                        var defaultCopy = advanced.Defaults;
                        Config = defaultCopy;
                    }
                    DialogResult = DialogResult.Retry;
                    Close();
                }
                else
                {
                    var category = btn.Tag as BalancingCategory;
                    if (category != null)
                    {
                        var result = DialogResult.OK;
                        // The warning text is looked up as a resource and must be confirmed with
                        // OK; Cancel stays on the current level.
                        if (!string.IsNullOrEmpty(category.WarningText))
                        {
                            var title = AppResources.GetString(category.WarningText, true, false);
                            result = MessageBox.Show(this, CleanupDescription(title), MelnoZa.Common.Properties.Resources.Message_Warning,
                          MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                        }
                        if (result == DialogResult.OK)
                        {
                            Renderlist(ConvertToBase(category.BalanceConfigs, category.SubCategories));
                        }
                    }
                    else
                    {
                        var baseConfig = btn.Tag as BaseBalanceConfig;
                        if (baseConfig != null)
                        {
                            var previousConfig = Config;
                            Config = baseConfig;
                            if (FeaturesLookup.GetInstance().GetFeatureBool("PropshaftWizard", false))
                            {
                                _genericBalancingUi?.SetConfig(null);

                                using (BaseDeviceController deviceController = new BalanceDeviceController(StrobeInitialisation.SetupDeviceNoTrigger, converter => true))
                                {
                                    _wizard = new BalanceSetupWizard(_plugin, Config, deviceController);
                                    // The wizard's result becomes this form's result; on Cancel,
                                    // Config reverts, and the Close below passes through
                                    // OnFormClosing, which steps back a level instead of closing
                                    // when more than one is stacked.
                                    DialogResult = _wizard.ShowDialog(this);
                                    _wizard.Dispose();
                                    _wizard = null;
                                    if (DialogResult == DialogResult.Cancel) Config = previousConfig;
                                }
                            }
                            else
                            {
                                DialogResult = DialogResult.OK;
                            }
                            Close();
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds one auto-sizing column inside an auto-sizing tool window, so the form grows and
        /// shrinks to fit each level Renderlist draws.
        /// </summary>
        void InitializeComponent()
        {
            _mainTableLayout = new TableLayoutPanel();
            SuspendLayout();
            _mainTableLayout.AutoSize = true;
            _mainTableLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _mainTableLayout.ColumnCount = 1;
            _mainTableLayout.ColumnStyles.Add(new ColumnStyle());
            _mainTableLayout.Location = new Point(3, 3);
            _mainTableLayout.Name = "_mainTableLayout";
            _mainTableLayout.RowCount = 1;
            _mainTableLayout.RowStyles.Add(new RowStyle());
            _mainTableLayout.Size = new Size(0, 0);
            _mainTableLayout.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(320, 217);
            Controls.Add(_mainTableLayout);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OemBalanceSelection";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Forwards the interface call to Form.ShowDialog, so IBalanceDialog callers get this
        /// form's modal result.
        /// </summary>
        DialogResult IBalanceDialog.ShowDialog(IWin32Window owner)
        {
            return ShowDialog(owner);
        }
    }
}
