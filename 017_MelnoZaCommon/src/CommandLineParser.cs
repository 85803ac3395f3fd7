/*
 * Turns startup arguments into properties the caller reads: a file to load, a notes file, a plugin
 * name, crash-test flags, a logging level and, when the feature is enabled, an ATFX conversion
 * request with source and output paths. The constructor walks the arguments in order, skips null
 * ones and those shorter than four characters, and passes each to ParseArgument. ParseArgument
 * tries ATFX handling first, then an existing file path, then /crash switches, then the /X:value
 * form. After the loop, a conversion request suppresses the graphical error UI.
 */
using System;
using System.Diagnostics;
using System.IO;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Exceptions;
using Velbebex.Common;
using MelnoZa.Common.Security;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common
{
    /// <summary>
    /// Class to parse the command line interface
    /// </summary>
    public class CommandLineParser
    {
        /// <summary>
        /// "/L:x" is exactly four characters, so a switch with an empty value, such as "/N:", is
        /// skipped.
        /// </summary>
        private const int MinimumArgumentLength = 4;
        private readonly bool _atfxConversionSupported;
        private bool _defaultAutoLoad;
        private bool _throwUiException;
        private bool _throwThreadException;

        public CommandLineParser(string[] commandLineArguments)
        {
            // Nothing to do if there are no arguments
	        if (commandLineArguments ==null || commandLineArguments.Length == 0)
	        {
		        // Returning early leaves every property at its default and leaves
		        // SuppressGraphicalUserInterface untouched.
		        return;
	        }

            _defaultAutoLoad = false;
            // Read once; when false, "/ATFX" is not recognised and falls through to the general
            // parsing below.
            _atfxConversionSupported = FeaturesLookup.GetInstance().GetFeatureBool("AtfxExportSupported", false);

            // Iterate through the arguments
	        for (int index = 0; index < commandLineArguments.Length; index++)
	        {
		        string argument = commandLineArguments[index];
		        if (string.IsNullOrEmpty(argument) || argument.Length < MinimumArgumentLength)
		        {
			        continue;
		        }

                 Tracer.WriteLine(TraceLevel.Info, $"Argument parsing: {argument}", true);

		        // The index is the argument's position in the array, counting skipped arguments,
		        // so the ATFX positional arguments depend on exact positions.
		        ParseArgument(argument, index);
	        }

            // If conversion was requested then suppress the GUI
            ErrorMessageHandler.SuppressGraphicalUserInterface = AtfxConversionRequested;
        }

        public bool AtfxConversionRequested { get; private set; }

        public string FilenameForLoading { get; private set; }

        public string OutputFilename { get; private set; }

        public string PluginName { get; private set; }

        public string NotesFile { get; private set; }

        private void ParseArgument(string argument, int argumentIndex)
        {
            if (_atfxConversionSupported)
            {
                if (ParseAtfxArgument(argument, argumentIndex))
                {
                    return;
                }
            }
            // Determine if the command line argument is a filename that exists
            if (File.Exists(argument))
            {
                // An existing path takes precedence over switch parsing, and a later existing path
                // overwrites an earlier one.
                FilenameForLoading = argument;
                return;
            }

            // Check for manual exception test mode launch mode
            // /CRASHUI for regular UI thread crash
            // /CRASHTHREAD the crash handler does not capture it. UI remains alive
            if (argument.StartsWith("/crash", StringComparison.OrdinalIgnoreCase))
            {
                // Only the suffix after the /crash prefix is checked, so "/crashui" and
                // "/crashgui" both set the UI flag.
                if (argument.EndsWith("ui", StringComparison.OrdinalIgnoreCase))
                {
                    ThrowUiException = true;
                    return;
                }
                
                if (argument.EndsWith("thread", StringComparison.OrdinalIgnoreCase))
                {
                    ThrowThreadException = true;
                    return;
                }
            }

            // Assume the argument is in the format of /(a)type:value
            string[] splitValues = argument.Split(new[] { ':' }, 2);
            // Splitting stops at the first colon, so "/N:C:\notes.txt" gives the token "/N" and
            // the value "C:\notes.txt".
            if (splitValues.Length == 2)
            {
                string leadingToken = splitValues[0];
                string value = splitValues[1];

                Tracer.WriteLine(TraceLevel.Info, $"Found startup argument: {leadingToken} value: {value}", true);

                //First character had better be a /
                if (leadingToken.StartsWith("/"))
                {
                    // Switch on the 'type' of the argument
                    var token = leadingToken.Substring(1).ToUpper();
                    // The token is taken without its slash and upper-cased, so "/n:" and "/N:"
                    // match the same case.
                    switch (token)
                    {
                        // String switch blocks
                        case "N":
                            NotesFile = value;
                            break;
                        case "L":
                            try
                            {
                                // Accepts "true" or "false" in any case; any other value is logged
                                // and the previous setting stays.
                                _defaultAutoLoad = Boolean.Parse(value);
                            }
                            catch (Exception)
                            {
                                Tracer.WriteLine(TraceLevel.Info, $"Unable to convert /L argument value: {value}", true);
                            }
                            break;
                        case "T":
                            PluginName = value;
                            break;
                        default:
                            Tracer.WriteLine(TraceLevel.Info, $"Unknown startup argument: {token}", true);
                            break;
                    }
                }
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, $"Argument not in the right format: {argument}", true);
            }
        }

        public bool ThrowUiException
        {
            get { return _throwUiException; }
            private set { _throwUiException = value; }
        }

        public bool ThrowThreadException
        {
            get { return _throwThreadException; }
            private set { _throwThreadException = value; }
        }

        /// <summary>
        /// "/L:true" raises logging to Verbose; otherwise it stays at Info.
        /// </summary>
        public TraceLevel DebugLoggingMode => _defaultAutoLoad ? TraceLevel.Verbose : TraceLevel.Info;

        private bool ParseAtfxArgument(string argument, int argumentIndex)
        {
            // "/ATFX" must be the very first argument; case is ignored under the current culture.
            if ((argumentIndex == 0) && argument.Equals("/ATFX", StringComparison.CurrentCultureIgnoreCase))
            {
                AtfxConversionRequested = true;
                return true;
            }

            if (AtfxConversionRequested)
            {
                // Argument for the data filename
                if (argumentIndex == 1)
                {
                    // A missing source cancels the conversion; because the flag is now false, a
                    // third argument then goes through general parsing.
                    if (File.Exists(argument))
                    {
                        FilenameForLoading = argument;   // Path to source file
                    }
                    else
                    {
                        AtfxConversionRequested = false;
                    }

                    return true;
                }

                // Argument for output file
                if (argumentIndex == 2)
                {
                    // The destination may be a folder or an .atfx path, which
                    // CalculateOutputFilename resolves.
                    OutputFilename = CalculateOutputFilename(argument);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Treats the destination as a folder when it exists as a directory or lacks the .atfx
        /// extension. Example: source "run1.dat" with destination "out" gives "out\run1.atfx",
        /// while "out\x.atfx" is used as given.
        /// </summary>
        private string CalculateOutputFilename(string destination)
        {
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            string outputFilename = destination;

            bool destinationNameIsFolder = Directory.Exists(destination);
            bool destinationDoesNotHaveAtfxFileExtension = !destination.EndsWith(".atfx", StringComparison.OrdinalIgnoreCase);
            bool destinationIsDirectory = destinationNameIsFolder || destinationDoesNotHaveAtfxFileExtension;
            // A non-.atfx name that already exists as a file cannot serve as the output folder, so
            // an error with the AtfxDestinationUnavailable exit code is thrown.
            if (destinationDoesNotHaveAtfxFileExtension && File.Exists(destination))
            {
                // Try to report exceptions sensibly
                string technicalMessage = "Destination directory for ATFX conversion output cannot be created.  A file with the same name already exists.";
                string userMessage = Resources.Message_ATFXDestinationUnavailable;
                throw new ErrorMessageException(technicalMessage, CommandLineExitCode.AtfxDestinationUnavailable, technicalMessage, userMessage);
            }

            if (destinationIsDirectory)
            {
                // With no source file, GetFileName and ChangeExtension both give null, so the name
                // falls back to ".atfx".
                string atfxFilename = Path.ChangeExtension(Path.GetFileName(FilenameForLoading), ".atfx") ?? ".atfx";
                outputFilename = Path.Combine(destination, atfxFilename);
            }

            return outputFilename;
        }
    }
}
