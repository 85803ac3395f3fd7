using System;
using System.Linq;
using MelnoZa.Common;
using MelnoZa.Common.Exceptions;

namespace MelnoZa.Common.Tests
{
    /// <summary>
    /// Run by <see cref="EntryDomain"/> in a second application domain, where this assembly is the
    /// entry assembly, as MelnoZa.exe is in the program. The first argument names the job; the
    /// answer is left in the domain's data under "result".
    /// </summary>
    public static class EntryProgram
    {
        public static int Main(string[] args)
        {
            string result;
            switch (args[0])
            {
                case "commandline":
                    try
                    {
                        var parser = new CommandLineParser(args.Skip(1).ToArray());
                        result = string.Join("|", parser.FilenameForLoading, parser.PluginName, parser.NotesFile, parser.DebugLoggingMode,
                            parser.AtfxConversionRequested, parser.OutputFilename, parser.ThrowUiException, parser.ThrowThreadException);
                    }
                    catch (ErrorMessageException exception)
                    {
                        result = "error:" + exception.ExitCode;
                    }
                    break;
                case "save-preferences":
                    TestOptions.Register();
                    Preferences.Instance["user.company"] = args[1];
                    Preferences.Instance.ShowWarningOnNewTestSelection = false;
                    TestOptions.Current.Option("vehicle.year").Value = args[2];
                    Preferences.Instance.Save();
                    result = "saved";
                    break;
                case "preference":
                    result = Preferences.Instance.GetValue(args[1]);
                    break;
                default:
                    throw new ArgumentException(args[0]);
            }
            AppDomain.CurrentDomain.SetData("result", result);
            return 0;
        }
    }
}
