namespace Velbebex.Common.Controls
{
    /// <summary>A control whose Text can be read and set through this interface.</summary>
    public interface ITextControl
    {
        string Text { get; set; }
    }
}
