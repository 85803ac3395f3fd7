namespace Velbebex.Automotive.OBD.ELM327
{
    /// <summary>
    /// A single adapter command paired with the parser that checks its reply.
    /// </summary>
    public interface IElmRequest
    {
        /// <summary>
        /// This is the message that will be transmitted to solicit the required response.
        /// </summary>
        string Tx { get; }

        /// <summary>
        /// This operation will parse the response that was received and return true if the answer matches the expectations.
        /// </summary>
        /// <param name="strings"></param>
        /// <returns></returns>
        bool ParseRx(string[] strings);
    }
}
