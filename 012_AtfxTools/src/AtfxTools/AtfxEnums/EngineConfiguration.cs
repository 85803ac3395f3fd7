using System;

namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// EngineConfiguration enum
    /// </summary>
    /// <remarks>
    /// <para>
    /// enum-name = EngineConfiguration
    /// </para>
    /// </remarks>
    [AtfxName("EngineConfiguration")]
    public enum EngineConfiguration
    {
        /// <summary>
        /// Inline cilinders
        /// </summary>
        [AtfxName("inline")]
        Inline = 0,

        /// <summary>
        /// V-Type cilinders
        /// </summary>
        [AtfxName("vtype")]
        VType = 1,

        /// <summary>
        /// Flat Engine
        /// </summary>
        [AtfxName("flat")]
        Flat = 2
    };
}
