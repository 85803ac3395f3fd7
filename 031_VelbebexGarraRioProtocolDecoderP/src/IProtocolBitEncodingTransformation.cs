using System.Linq;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Bit Transformation
    /// <summary>
    /// Transformation from one bit encoding to another
    /// </summary>
    public interface IProtocolBitEncodingTransformation
    {
        /// <summary>
        /// The criteria signal transition
        /// </summary>
        SignalEdge PrimaryEdge { get; }

        /// <summary>
        /// The min width of the high pulse to meet this logic
        /// </summary>
        float LogicHIGHPulseWidthMin { get;}

        /// <summary>
        /// The min width of the low pulse to meet this logic
        /// </summary>
        float LogicLOWPulseWidthMin   { get; } 

        /// <summary>
        /// The max width of the high pulse to meet this logic
        /// </summary>
        float LogicHIGHPulseWidthMax   { get;}

        /// <summary>
        /// The max width of the low pulse to meet this logic
        /// </summary>
        float LogicLOWPulseWidthMax    { get;} 
    }
    #endregion
}
