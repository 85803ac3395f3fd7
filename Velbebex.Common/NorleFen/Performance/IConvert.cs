namespace NorleFen.Performance
{
    /// <summary>
    /// Numeric conversions. Registered by the program; no caller in this source uses a member yet.
    /// </summary>
    public interface IConvert
    {
    }
}
