namespace Velbebex.Common.Interfaces
{
    /// <summary>Something drawn only while <see cref="Visible"/> is true.</summary>
    public interface IVisible
    {
        bool Visible { get; set; }
    }
}
