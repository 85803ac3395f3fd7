/*
 * Turns a button into a picker. Clicking it opens a drop-down above it with one button per entry
 * of Items. Clicking an entry sets SelectedIndex, which rewrites this button's Text and raises
 * SelectedIndexChanged. The drop-down is rebuilt from Items every time it opens, so list edits
 * show up at the next opening. The click and close handlers share the dropDownIsOpen flag, so a
 * click on this button while the list is shown closes the list instead of opening it again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    [ToolboxBitmap(typeof(Button))]
    public class ButtonSelector : Button
    {
        /// <summary>
        /// Shows the table panel through a ToolStripControlHost, so an ordinary layout panel can
        /// appear as a pop-up that closes itself on outside clicks.
        /// </summary>
        private readonly ToolStripDropDown dropDownToolStrip;
        private readonly TableLayoutPanel dropDownTableLayoutPanel;

        private readonly Color ButtonDefaultColor;
        private readonly Color ButtonActiveColor;

        /// <summary>
        /// -1 means nothing is selected, which leaves Text empty.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Set when the drop-down reports that it opened. Cleared when it is hidden here, or when
        /// it closes while the mouse is away from this button.
        /// </summary>
        private bool dropDownIsOpen;
        private EventHandler eventHandlerSelectedIndexChanged;
        /// <summary>
        /// Style this button had before the drop-down opened; it is put back when the drop-down
        /// closes.
        /// </summary>
        private FlatStyle oldFlatStyle;
        private List<object> items = new List<object>();

        public ButtonSelector()
        {
            dropDownTableLayoutPanel = new TableLayoutPanel
            {
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Dock = DockStyle.Fill,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            var ctrlHost = new ToolStripControlHost(dropDownTableLayoutPanel)
            {
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                AutoSize = true
            };

            dropDownToolStrip = new ToolStripDropDown
            {
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                AutoSize = true
            };

            dropDownToolStrip.Items.Add(ctrlHost);
            dropDownToolStrip.AutoClose = true;
            dropDownToolStrip.Opened += new EventHandler(OnDropDownOpened);
            dropDownToolStrip.Closed += new ToolStripDropDownClosedEventHandler(OnDropDownClosed);

            ButtonDefaultColor = SystemColors.ButtonFace;
            ButtonActiveColor = Color.Gray;
        }

        public event EventHandler SelectedIndexChanged
        {
            add
            {
                // Lock-free subscribe: combine with the handler list just read, and swap it in
                // only if no other thread replaced it in the meantime; otherwise retry with the
                // newer list.
                EventHandler handler = eventHandlerSelectedIndexChanged;
                EventHandler previousHandler;
                do
                {
                    previousHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine( previousHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange( ref eventHandlerSelectedIndexChanged, newHandler, previousHandler );
                } while ( handler != previousHandler );
            }
            remove
            {
                // Same compare-and-swap retry as add, using Delegate.Remove.
                EventHandler handler = eventHandlerSelectedIndexChanged;
                EventHandler previousHandler;
                do
                {
                    previousHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove( previousHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange( ref eventHandlerSelectedIndexChanged, newHandler, previousHandler );
                } while ( handler != previousHandler );
            }
        }

        public List<object> Items
        {
            get { return items; }
            set { items = value; }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // Only a real change updates Text and notifies subscribers. There is no range
                // check; an out-of-range index just shows empty Text.
                if ( selectedIndex != value )
                {
                    selectedIndex = value;
                    OnSelectedIndexChanged( this, null );
                }
            }
        }

        protected void OnDropDownButtonClick( object sender, EventArgs e )
        {
            Velbebex.Common.Tracer.WriteLine( TraceLevel.Info, string.Format( "ButtonSelector.OnDropDownButtonClick({0},{1})", sender, e ), true );
            // PopulateDropDown put entry i in row i, so the clicked button's row is its item
            // index.
            SelectedIndex = dropDownTableLayoutPanel.GetPositionFromControl( (Control)sender ).Row;
            dropDownToolStrip.Hide();
            dropDownIsOpen = false;

        }

        protected override void OnClick( EventArgs e )
        {
            Velbebex.Common.Tracer.WriteLine( TraceLevel.Info, "ButtonSelector.OnClick()", true );
            base.OnClick( e );
            // When the pop-up auto-closed because of a press on this button, OnDropDownClosed left
            // the flag true. This click then only hides and resets instead of reopening.
            if ( dropDownIsOpen == false )
            {
                PopulateDropDown();
                // Point (0,0) with AboveRight places the list above the button's top-left corner.
                dropDownToolStrip.Show( this, new Point( 0, 0 ), ToolStripDropDownDirection.AboveRight );
            }
            else
            {
                dropDownToolStrip.Hide();
                dropDownIsOpen = false;
            }
        }

        protected void OnSelectedIndexChanged( object sender, EventArgs args )
        {
            // Text mirrors the selected item's ToString, or is empty for -1 or for an index beyond
            // Items.
            if ( ( selectedIndex >= 0 ) && ( selectedIndex < Items.Count ) )
            {
                this.Text = Items[ selectedIndex ].ToString();
            }
            else
            {
                this.Text = string.Empty;
            }
            // Subscribers get this control as sender and null instead of EventArgs.Empty.
            eventHandlerSelectedIndexChanged?.Invoke( this, null );
        }

        private void PopulateDropDown()
        {

            // Clears the previous entries, styles and rows so the table matches the current Items
            // exactly.
            dropDownTableLayoutPanel.Controls.Clear();
            dropDownTableLayoutPanel.ColumnStyles.Clear();
            dropDownTableLayoutPanel.RowStyles.Clear();

            dropDownTableLayoutPanel.ColumnCount = 1;
            dropDownTableLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.AutoSize ) );
            dropDownTableLayoutPanel.RowCount = Items.Count;
            for ( int i = 0; i < Items.Count; i++ )
            {
                dropDownTableLayoutPanel.RowStyles.Add( new RowStyle( SizeType.AutoSize ) );
                // Each entry copies this button's size, so the pop-up is as wide as the button and
                // one button-height tall per item.
                var button = new Button
                {
                    Margin = Padding.Empty,
                    Dock = DockStyle.Fill,
                    Size = this.Size,
                    Text = Items[ i ].ToString()
                };
                button.Click += new EventHandler( OnDropDownButtonClick );
                dropDownTableLayoutPanel.Controls.Add( button, 0, i );
            }

            dropDownToolStrip.Width = this.Width;
            // Example: a 30-pixel-high button with 4 items gives a 120-pixel-high drop-down.
            dropDownToolStrip.Height = this.Height * Items.Count;

            // Highlights the selected row. With 3 items and SelectedIndex 1, row 0 gets the
            // default style, row 1 goes flat and gray, and row 2 gets the default. At -1 every row
            // is default; an index at or past the row count skips styling.
            if ( dropDownTableLayoutPanel.RowCount > selectedIndex )
            {
                int i = 0;
                if ( selectedIndex > -1 )
                {
                    for ( ; i < selectedIndex; i++ )
                    {
                        var ctrl = ((Button)dropDownTableLayoutPanel.GetControlFromPosition( 0, i ) );
                        ctrl.FlatStyle = FlatStyle.Standard;
                        ctrl.BackColor = ButtonDefaultColor;
                    }
                    // i++ steps past the selected row, so the last loop resumes on the row after
                    // it.
                    var sctrl = ((Button)dropDownTableLayoutPanel.GetControlFromPosition( 0, i++ ) );
                    sctrl.FlatStyle = FlatStyle.Flat;
                    sctrl.BackColor = ButtonActiveColor;
                }
                for ( ; i < dropDownTableLayoutPanel.RowCount; i++ )
                {
                    var ctrl = ((Button)dropDownTableLayoutPanel.GetControlFromPosition( 0, i ) );
                    ctrl.FlatStyle = FlatStyle.Standard;
                    ctrl.BackColor = ButtonDefaultColor;
                }
            }

            // Text is refreshed here as well, so it follows Items even when SelectedIndex itself
            // did not change.
            if ( ( selectedIndex >= 0 ) && ( selectedIndex < Items.Count ) )
            {
                this.Text = Items[ selectedIndex ].ToString();
            }
            else
            {
                this.Text = string.Empty;
            }
        }

        private void OnDropDownOpened( object sender, EventArgs e )
        {
            Velbebex.Common.Tracer.WriteLine( TraceLevel.Info, "ButtonSelector.OnDropDownOpened()", true );
            dropDownIsOpen = true;
            // Remembers the current style so OnDropDownClosed can restore it after the flat look
            // used while the list is open.
            oldFlatStyle = this.FlatStyle;
            this.FlatStyle = FlatStyle.Flat;
        }

        private void OnDropDownClosed( object sender, ToolStripDropDownClosedEventArgs e )
        {
            Velbebex.Common.Tracer.WriteLine( TraceLevel.Info, "ButtonSelector.OnDropDownClosed()", true );
            this.FlatStyle = oldFlatStyle;
            // The flag is cleared only when the mouse is outside, which lets a click on this
            // button act as a close toggle in OnClick.
            if ( !this.DisplayRectangle.Contains( this.PointToClient( MousePosition ) ) )
                dropDownIsOpen = false;
        }
    }
}
