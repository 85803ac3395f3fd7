namespace Velbebex.Automotive.DSP
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Tests the unit's type, not its instance, against the nested order unit base.
        /// </summary>
        public static bool IsOrder(this BrivaVik.Units.UnitBase unit)
        {
            return unit is Order.OrderBase;
        }
    }
}
