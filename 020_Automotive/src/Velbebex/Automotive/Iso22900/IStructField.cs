namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Marks the element structs of a structured com parameter (PDU_PT_STRUCTFIELD).
    /// </summary>
    public interface IStructField
    {
    }
}
