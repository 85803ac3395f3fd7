namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// The different types of message filters that can be specified
    /// </summary>
    public enum FilterType : uint
    {
        /// <summary>
        /// Values 1 to 3 are the standard filter types, used as they are.
        /// </summary>
        PassFilter = 0x00000001,
        BlockFilter = 0x00000002,
        FlowControlFilter = 0x00000003,

        // Add MaskWithTrigger or BlockWithTrigger to enable trigger message support.  
        // Both values can't be selected together.  
        // Whenever Mask is selected, the trigger message is sent when a message matches the MASK match and Pattern match fields.  
        // Whenever block is selected, the trigger message is sent when a message does not match either the MASK filter or the Pattern.
        PassFilterWithTrigger = 0x10000005,
        /// <summary>
        /// The trigger variants set bit 0x10000000 over a low value of 5 or 6. That low value is
        /// not PassFilter's 1 or BlockFilter's 2.
        /// </summary>
        BlockFilterWithTrigger = 0x10000006,
    }
}
