namespace Velbebex.Common.Controls
{
    /// <summary>A control whose Enabled can be read and set through this interface.</summary>
    public interface IEnableableControl
    {
        bool Enabled { get; set; }
    }
}
