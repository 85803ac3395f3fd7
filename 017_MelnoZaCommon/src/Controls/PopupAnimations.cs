using System;

namespace MelnoZa.Common.Controls {

    /// <summary>
    /// How a Popup animates when it opens or closes. The low 20 bits are the Win32 AnimateWindow
    /// flags (NativeMethods.AnimationFlags) and are passed on as they are; Roll and SystemDefault
    /// lie above them (Roll is AnimateWindow's default, SystemDefault follows the menu settings).
    /// </summary>
    [Flags]
    public enum PopupAnimations {
        None = 0,
        LeftToRight = 0x00001,
        RightToLeft = 0x00002,
        TopToBottom = 0x00004,
        BottomToTop = 0x00008,
        Center = 0x00010,
        Slide = 0x40000,
        Blend = 0x80000,
        Roll = 0x100000,
        SystemDefault = 0x200000,
    }
}
