/*
 * Holds the plain, settable options that describe how a popup window looks and behaves. Subclasses
 * either start from the defaults set by the property initialisers or copy another IPopupSettings
 * through the copying constructor, then change what they need. The class only stores values; it
 * checks nothing and never acts on them.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Popup settings that the caller sets; the defaults are those of a popup window with a title bar that can
    /// be closed, grabbed, locked and popped out, and takes the focus when shown.
    /// </summary>
    public abstract class PopupSettingsBase : IPopupSettings
    {
        /// <summary>
        /// Protected, so only subclasses can create settings, and they start from the initialiser
        /// defaults.
        /// </summary>
        protected PopupSettingsBase()
        {
        }

        /// <summary>
        /// Copies every setting of <paramref name="settings"/>; the list of positions is shared.
        /// </summary>
        protected PopupSettingsBase(IPopupSettings settings)
        {
            // Reads settings straight away, so a null argument fails with a NullReferenceException
            // before anything is copied.
            PopupIdentifiers = settings.PopupIdentifiers;
            // This replaces the fresh empty list from the initialiser. Adding a position through
            // either object afterwards changes both.
            Positions = settings.Positions;
            Title = settings.Title;
            TitleIsResourceId = settings.TitleIsResourceId;
            HasTitleBar = settings.HasTitleBar;
            CanResize = settings.CanResize;
            CanClose = settings.CanClose;
            ClosePopsDown = settings.ClosePopsDown;
            CanPopOut = settings.CanPopOut;
            CanMinimize = settings.CanMinimize;
            CanMaximize = settings.CanMaximize;
            CanGrab = settings.CanGrab;
            CanLock = settings.CanLock;
            ShowInitiallyAsPoppedOut = settings.ShowInitiallyAsPoppedOut;
            ActivateWhenShowing = settings.ActivateWhenShowing;
            UseParentWidth = settings.UseParentWidth;
            OffsetFromParent = settings.OffsetFromParent;
            // Nullable values are copied as they are, so an unset size stays unset in the copy.
            InitialSize = settings.InitialSize;
            MinimumWidth = settings.MinimumWidth;
            MinimumHeight = settings.MinimumHeight;
            ReduceWidthToFitScreen = settings.ReduceWidthToFitScreen;
            ReduceHeightToFitScreen = settings.ReduceHeightToFitScreen;
            KeepWindowRightAligned = settings.KeepWindowRightAligned;
            PopoutButtonHorizontalAlignment = settings.PopoutButtonHorizontalAlignment;
            AreYouSure = settings.AreYouSure;
            AreYouSureResourceId = settings.AreYouSureResourceId;
            AreYouSureDisplayAgain = settings.AreYouSureDisplayAgain;
            // The command object is shared too: both settings execute the same instance.
            CloseCommand = settings.CloseCommand;
        }

        public PopupIdentifiers PopupIdentifiers { get; set; }

        /// <summary>
        /// Each instance made through the parameterless constructor starts with its own empty list,
        /// never null.
        /// </summary>
        public IList<IPopupPosition> Positions { get; set; } = new List<IPopupPosition>();

        public string Title { get; set; }

        public bool TitleIsResourceId { get; set; }

        /// <summary>
        /// The initialisers that set true here (title bar, close, pop-down on close, pop-out, grab,
        /// lock, activate) define the defaults. Every other flag starts false.
        /// </summary>
        public bool HasTitleBar { get; set; } = true;

        public bool CanResize { get; set; }

        public bool CanClose { get; set; } = true;

        public bool ClosePopsDown { get; set; } = true;

        public bool CanPopOut { get; set; } = true;

        public bool CanMinimize { get; set; }

        public bool CanMaximize { get; set; }

        public bool CanGrab { get; set; } = true;

        public bool CanLock { get; set; } = true;

        public bool ShowInitiallyAsPoppedOut { get; set; }

        public bool ActivateWhenShowing { get; set; } = true;

        public bool UseParentWidth { get; set; }

        /// <summary>
        /// No default is set, so it starts at zero.
        /// </summary>
        public int OffsetFromParent { get; set; }

        public Size? InitialSize { get; set; }

        public double? MinimumWidth { get; set; }

        public double? MinimumHeight { get; set; }

        public bool ReduceWidthToFitScreen { get; set; }

        public bool ReduceHeightToFitScreen { get; set; }

        public bool KeepWindowRightAligned { get; set; }

        public PopoutButtonHorizontalAlignmentEnum PopoutButtonHorizontalAlignment { get; set; }

        public bool AreYouSure { get; set; }

        public string AreYouSureResourceId { get; set; }

        public bool AreYouSureDisplayAgain { get; set; }

        public ICommand CloseCommand { get; set; }
    }
}
