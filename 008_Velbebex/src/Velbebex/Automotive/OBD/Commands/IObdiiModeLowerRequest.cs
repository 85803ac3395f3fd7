namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>
    /// Request for one OBD-II mode. ValidateResponse takes a List&lt;byte&gt;, but
    /// InterpretRawResponseData takes a byte array.
    /// </summary>
    public interface IObdiiModeLowerRequest
    {
        ObdiiMode TestMode { get; }

        /// <summary>
        /// Interprets raw response data
        /// </summary>
        /// <param name="response">Vehicle response</param>
        void InterpretRawResponseData(byte[] response);

        /// <summary>
        /// Validate a vehicle response for this command
        /// </summary>
        /// <param name="response">Vehicle response</param>
        /// <returns>Valid response for this command</returns>
        bool ValidateResponse(System.Collections.Generic.List<byte> response);
    }
}
