/*
 * Wraps one control in a tool-strip drop-down that does not take activation, sizes itself to that
 * control, and shows it next to an anchor control while keeping it inside the screen's working
 * area. The Show overloads record whether placement shifted the popup left or flipped it upward.
 * OnVisibleChanged reads those flags to reverse the slide direction of the window animation. A
 * popup opened from inside another Popup is linked to it as child and owner, and the owner hides a
 * visible child when it is activated. Disposing the content disposes the popup, and the content's
 * region is copied onto the popup before each opening.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Velbebex.Common;

namespace MelnoZa.Common.Controls {

    [System.ComponentModel.ToolboxItem(false)]
    public class Popup : ToolStripDropDown {
        /// <summary>
        /// Both animation fields are set only in the constructor. Showing uses SystemDefault and
        /// hiding uses None, so only showing ever reaches AnimateWindow.
        /// </summary>
        private readonly PopupAnimations animateIn;
        private readonly PopupAnimations animateOut;
        private readonly int animationDuration;
        /// <summary>
        /// When true, the content's minimum and maximum sizes are pinned to its current size, and
        /// OnSizeChanged keeps them equal to the popup's size.
        /// </summary>
        private readonly bool fixedSize;
        private readonly ToolStripControlHost host;
        private IContainer components;
        private Control content;
        /// <summary>
        /// Holds the first non-Popup control seen by SetOwnerItem. It is cleared on close, so each
        /// opening records a fresh one.
        /// </summary>
        private Control focusedControlOnOpen;
        /// <summary>
        /// These form a two-way link between nested popups. SetOwnerItem sets both fields, and
        /// CancelShow uses childPopup to hide the nested popup.
        /// </summary>
        private Popup ownerPopup;
        private Popup childPopup;
        /// <summary>
        /// Set by the Show overloads when the popup was flipped above the anchor (top) or pushed
        /// left to fit the screen (left). OnVisibleChanged uses them to mirror the animation
        /// direction.
        /// </summary>
        private bool adjustedTop;
        private bool adjustedLeft;

        public Popup(Control sentContent, bool fixedSize = true) {
            if (sentContent == null) {
                throw new ArgumentNullException(nameof(sentContent));
            }
            this.content = sentContent;
            this.fixedSize = fixedSize;

            animateIn = PopupAnimations.SystemDefault;
            animateOut = PopupAnimations.None;
            animationDuration = 100;

            InitializeComponent();
            DoubleBuffered = true;
            ResizeRedraw = true;

            if (fixedSize) {
                AutoSize = false;
                // Pinning minimum and maximum to the same value stops the host or layout from
                // resizing the content away from the popup's fixed size.
                this.content.MinimumSize = this.content.MaximumSize = this.content.Size;
            }
            else {
                AutoSize = true;
            }

            host = new ToolStripControlHost(this.content);
            // Zero padding and margin on both the host and the drop-down make the popup exactly as
            // large as the content, with no border strip.
            host.Padding = host.Margin = this.Margin = this.Padding = Padding.Empty;
            Size = this.content.Size;
            TabStop = this.content.TabStop = true;
            this.content.Location = Point.Empty;
            Items.Add(host);
            // Both handlers stay attached for the content's lifetime. Disposal of the content
            // tears the popup down, and region changes are mirrored into the popup's shape.
            this.content.Disposed += Content_Disposed;
            this.content.RegionChanged += Content_RegionChanged;
            UpdateRegion();
        }

        protected override CreateParams CreateParams {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get {
                var result = base.CreateParams;
                // WS_EX_NOACTIVATE keeps the popup window from becoming the foreground window when
                // clicked, so the window that opened it stays active.
                result.ExStyle |= NativeMethods.WS_EX_NOACTIVATE;
                return result;
            }
        }

        public void Show(Control control) {
            if (control == null) {
                throw new ArgumentNullException(nameof(control));
            }

            Show(control, control.ClientRectangle);
        }

        public void Show(Control control, Rectangle area) {
            if (control == null) {
                throw new ArgumentNullException(nameof(control));
            }
            SetOwnerItem(control);
            adjustedTop = adjustedLeft = false;

            // The start point is the bottom-left corner of the area in screen coordinates. For
            // example, with the control at screen (500,1000), an area at (10,20) sized 100x30, and
            // a popup 200x150 in a working area 1080 high, p is (510,1050).
            var p = control.PointToScreen(new Point(area.Left, area.Top + area.Height));
            var screen = Screen.FromControl(control).WorkingArea;

            if (p.X + Size.Width > screen.Left + screen.Width) {
                adjustedLeft = true;
                p.X = screen.Left + screen.Width - Size.Width;
            }
            // Flipping subtracts the popup height plus the area height. In the example, p.Y = 1050
            // - (150+30) = 870, so the popup's bottom lands at 1020, the area's top edge on
            // screen.
            if (p.Y + Size.Height > screen.Top + screen.Height) {
                adjustedTop = true;
                p.Y = p.Y - (Size.Height + area.Height);
            }

            // The point is converted back to client coordinates because the base Show(Control,
            // Point, direction) overload expects a point relative to the control.
            p = control.PointToClient(p);
            Show(control, p, ToolStripDropDownDirection.BelowRight);
        }

        public void Show(Control control, int x, int y, ToolStripDropDownDirection defaultStripDropDownDirection = ToolStripDropDownDirection.AboveRight) {
            if (control == null) {
                throw new ArgumentNullException(nameof(control));
            }
            SetOwnerItem(control);
            adjustedTop = adjustedLeft = false;

            // Here the start point is (x, y+height). If that overflows the bottom, subtracting the
            // height once puts the popup's top back at y. For example, with the control at screen
            // y 1000, y=0 and height 150, the point 1150 goes back to 1000.
            var p = control.PointToScreen(new Point(x, y + Size.Height));
            var screen = Screen.FromControl(control).WorkingArea;

            if (p.X + Size.Width > screen.Left + screen.Width) {
                adjustedLeft = true;
                p.X = screen.Left + screen.Width - Size.Width;
            }
            if (p.Y + Size.Height > screen.Top + screen.Height) {
                adjustedTop = true;
                p.Y = p.Y - Size.Height;
            }

            // Clamping to the working-area top keeps a tall popup flipped upward from starting off the top edge.
            if (p.Y < screen.Top) {
                p.Y = screen.Top;
            }

            // The adjusted point is already in screen coordinates, so the screen-coordinate Show
            // overload is used.
            Show(p.X, p.Y);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
                if (content != null) {
                    var toDispose = content;
                    // The field is cleared before disposing. The content's Disposed event
                    // re-enters through Content_Disposed, and it then finds null instead of
                    // disposing the content a second time.
                    content = null;
                    toDispose.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
            // Skips all work when the configured animation for this transition is None, before any
            // system setting is consulted.
            if (Visible && animateIn == PopupAnimations.None || !Visible && animateOut == PopupAnimations.None) {
                return;
            }

            NativeMethods.AnimationFlags dwFlags = Visible ? NativeMethods.AnimationFlags.None : NativeMethods.AnimationFlags.Hide;
            var effectivePopupAnimation = Visible ? animateIn : animateOut;

            // SystemDefault follows the user's menu animation settings: a fade becomes Blend, and
            // otherwise a vertical slide, downward on show and upward on hide.
            if (effectivePopupAnimation == PopupAnimations.SystemDefault) {
                if (SystemInformation.IsMenuAnimationEnabled) {
                    if (SystemInformation.IsMenuFadeEnabled) {
                        effectivePopupAnimation = PopupAnimations.Blend;
                    }
                    else {
                        effectivePopupAnimation = PopupAnimations.Slide | (Visible ? PopupAnimations.TopToBottom : PopupAnimations.BottomToTop);
                    }
                }
                else {
                    effectivePopupAnimation = PopupAnimations.None;
                }
            }

            // AnimateWindow is called only when one of the four effect kinds remains, so a plain
            // direction with no effect does nothing.
            if ((effectivePopupAnimation & (PopupAnimations.Center | PopupAnimations.Slide | PopupAnimations.Blend | PopupAnimations.Roll)) == 0) {
                return;
            }


            // When the popup was flipped above its anchor, a top-to-bottom slide is swapped for
            // bottom-to-top (and the reverse), so the popup grows away from the anchor.
            if (adjustedTop) {
                if ((effectivePopupAnimation & PopupAnimations.BottomToTop) != 0) {
                    effectivePopupAnimation &= (~PopupAnimations.BottomToTop);
                    effectivePopupAnimation |= PopupAnimations.TopToBottom;
                }
                else if ((effectivePopupAnimation & PopupAnimations.TopToBottom) != 0) {
                    effectivePopupAnimation &= (~PopupAnimations.TopToBottom);
                    effectivePopupAnimation |= PopupAnimations.BottomToTop;
                }
            }

            if (adjustedLeft) {
                if ((effectivePopupAnimation & PopupAnimations.RightToLeft) != 0) {
                    effectivePopupAnimation &= (~PopupAnimations.RightToLeft);
                    effectivePopupAnimation |= PopupAnimations.LeftToRight;
                }
                else if ((effectivePopupAnimation & PopupAnimations.LeftToRight) != 0) {
                    effectivePopupAnimation &= (~PopupAnimations.LeftToRight);
                    effectivePopupAnimation |= PopupAnimations.RightToLeft;
                }
            }
            // Only the bits that AnimationFlags' Mask allows are passed through, combined with
            // Hide when the popup is becoming invisible.
            dwFlags |= (NativeMethods.AnimationFlags)((int)effectivePopupAnimation & (int)NativeMethods.AnimationFlags.Mask);
            NativeMethods.AnimateWindow(this, animationDuration, dwFlags);
        }

        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData) {
#pragma warning disable PBB002 // Do not make statements whose return value is discarded unless it is a method call
            // Alt combinations are reported as unhandled unless their key bits include those of
            // F4. In that case the popup closes, and processing still continues to the base.
            if ((keyData & Keys.Alt) == Keys.Alt) {
                if ((keyData & Keys.F4) != Keys.F4) {
                    return false;
                }
                Close();
            }
#pragma warning restore PBB002
            var result = base.ProcessDialogKey(keyData);
            if (!result) {
                // When the base leaves Tab or Shift+Tab unhandled, focus cycles through the
                // content's tab stops. The last argument wraps from the last control back to the
                // first. The base result is still returned.
                if (((keyData == Keys.Tab) || (keyData == (Keys.Tab | Keys.Shift)))) {
                    var backward = (keyData & Keys.Shift) == Keys.Shift;
                    content.SelectNextControl(null, !backward, true, true, true);
                }
            }
            return result;
        }

        protected void UpdateRegion() {
            // The previous region is disposed before it is replaced, and a clone is stored. The
            // popup then owns its own copy, separate from the content's.
            if (Region != null) {
                Region.Dispose();
                Region = null;
            }
            if (content.Region != null) {
                Region = content.Region.Clone();
            }
        }

        protected override void OnSizeChanged(EventArgs e) {
            // Runs before the base handler, so the content has already been resized to match when
            // layout reacts to the new size.
            if (fixedSize) {
                content.MinimumSize = Size;
                content.MaximumSize = Size;
                content.Size = Size;
                content.Location = Point.Empty;
            }
            base.OnSizeChanged(e);
        }

        protected override void OnOpening(CancelEventArgs e) {
            // Opening is cancelled once the content is gone, because the host would otherwise show
            // a disposed control.
            if (content.IsDisposed || content.Disposing) {
                e.Cancel = true;
                return;
            }
            UpdateRegion();
            base.OnOpening(e);
        }

        protected override void OnOpened(EventArgs e) {
            content.Focus();
            base.OnOpened(e);
        }

        protected override void OnClosed(ToolStripDropDownClosedEventArgs e) {
            focusedControlOnOpen = null;
            base.OnClosed(e);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m) {
            // CancelShow returns false in every case, so every message still reaches the base. Its
            // only effect is hiding a visible child popup.
            if (CancelShow(ref m)) {
                return;
            }
            base.WndProc(ref m);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }

        private void SetOwnerItem(Control source) {
            if (source == null) {
                return;
            }

            // Walks up the parent chain from the anchor. The first Popup found becomes the owner,
            // and its single host item becomes this drop-down's OwnerItem, which ends the walk.
            if (source is Popup popup) {
                ownerPopup = popup;
                ownerPopup.childPopup = this;
                OwnerItem = popup.Items[0];
                return;
            }

            // Only the first control visited is kept, which is the anchor itself, unless an
            // earlier Show left a value that has not yet been cleared by closing.
            if (focusedControlOnOpen == null) {
                focusedControlOnOpen = source;
            }
            if (source.Parent != null) {
                SetOwnerItem(source.Parent);
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private bool CancelShow(ref Message m) {
            const int WM_NCACTIVATE = 0x86;
            if (m.Msg == WM_NCACTIVATE) {
                // A WM_NCACTIVATE message with a non-zero wParam means this popup's window is
                // being shown as active. Any visible nested popup is hidden at that point.
                if (m.WParam != IntPtr.Zero) {
                    if (childPopup != null) {
                        if (childPopup.Visible) {
                            childPopup.Hide();
                        }
                    }
                }
            }
            return false;
        }

        private void Content_Disposed(object sender, EventArgs e) {
            // The field is nulled before Dispose(true), so the popup does not dispose content that
            // is already disposed.
            content = null;
            Dispose(true);
        }

        private void Content_RegionChanged(object sender, EventArgs e) {
            UpdateRegion();
        }
    }
}
