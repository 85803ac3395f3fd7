using System.Collections.Generic;
using System.Windows.Input;

namespace Velbebex.MVVM.WPF
{
    /// <summary>
    /// Key presses as the keyboard service's combinations: the modifiers held, in the order Ctrl,
    /// Shift, Alt, then the key, joined by "+" (e.g. "Ctrl+Shift+S"); a modifier pressed alone
    /// gives the modifiers alone.
    /// </summary>
    internal static class KeyExtractor
    {
        public static string GetKeyCombination(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            ModifierKeys modifiers = Keyboard.Modifiers;
            var parts = new List<string>();
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                parts.Add("Ctrl");
            }

            if ((modifiers & ModifierKeys.Shift) != 0)
            {
                parts.Add("Shift");
            }

            if ((modifiers & ModifierKeys.Alt) != 0)
            {
                parts.Add("Alt");
            }

            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                    break;
                default:
                    parts.Add(key.ToString());
                    break;
            }

            return string.Join("+", parts);
        }
    }
}
