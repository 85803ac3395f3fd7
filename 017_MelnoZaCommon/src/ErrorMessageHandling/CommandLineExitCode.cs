/*
 * Exit codes for command-line runs: zero is success, positive values name failures, and
 * ApplicationError is an alias that shares GeneralError's value of 1.
 */
namespace MelnoZa.Common.ErrorMessageHandling
{
    public enum CommandLineExitCode : int
    {
        SuccessfulExecution = 0,
        GeneralError = 1,
        ApplicationError = GeneralError,
        UnknownFileExtension = 2,
        AtfxConversionNotSupportedForSourceFile = 3,
        AtfxDestinationUnavailable = 4,

        NvhStartValue = 1000,
    }
}
