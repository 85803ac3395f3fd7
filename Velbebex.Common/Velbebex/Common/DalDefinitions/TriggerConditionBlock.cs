using System.Runtime.InteropServices;

namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// One block of trigger conditions, all of which must hold together (AND); several blocks are
    /// ORed by the driver.
    /// </summary>
    public class TriggerConditionBlock
    {
        /// <summary>
        /// One source and its state, as the driver reads it (two ints).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TriggerCondition
        {
            public Definitions.TriggerSource Source;
            public Definitions.TriggerState Condition;
        }

        private TriggerCondition[] conditions = new TriggerCondition[0];

        /// <summary>
        /// The block's own array, not a copy.
        /// </summary>
        public TriggerCondition[] TriggerConditions
        {
            get { return conditions; }
        }

        public void Add(Definitions.TriggerSource source, Definitions.TriggerState state)
        {
            System.Array.Resize(ref conditions, conditions.Length + 1);
            conditions[conditions.Length - 1] = new TriggerCondition { Source = source, Condition = state };
        }
    }
}
