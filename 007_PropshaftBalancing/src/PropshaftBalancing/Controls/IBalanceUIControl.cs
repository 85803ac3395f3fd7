/*
 * Contract for the text area and message boxes that balance screens write to. As an IWin32Window,
 * it can also own dialogs.
 */
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
    public interface IBalanceUIControl : IWin32Window
    {
        void AddText(string input);

        void ClearText();

        void ShowMessageBox(string text, string caption);

        bool ShowMessageBoxYesNo(string text, string caption);
    }
}
