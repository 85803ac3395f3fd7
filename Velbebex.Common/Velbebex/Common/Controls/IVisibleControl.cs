namespace Velbebex.Common.Controls
{
    /// <summary>A control whose Visible can be read and set through this interface.</summary>
    public interface IVisibleControl
    {
        bool Visible { get; set; }
    }
}
