/// <summary>
/// Takes connection parameters in the RP1210 Part A form, as unsigned 32-bit values.
/// </summary>
internal interface IParameterizable
{
    /// <summary>
    /// Set the parameters as defined in RP1210 Part A.
    /// </summary>
    /// <param name="parameters">Unsigned 32 bit integers. See here https://www.truckinginfo.com/109646/rp1210-setting-up-a-connection for more information.</param>
    void SetParameters(object[] parameters);
}
