namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// NoError is 0, so an unset value reads as NoError.
    /// </summary>
    public enum ObdiiCustomXmlErrorType
    {
        NoError = 0,
        PidValueInvalid = 1,
        PidOutOfRange = 2,
        MissingData = 3,
        InvalidFormula = 4,

        // The names 016's PID importer uses for the same errors.
        MissingNameOrValue = PidValueInvalid,
        ValueOutOfRange = PidOutOfRange,
        MissingPidValue = MissingData,
    }
}
