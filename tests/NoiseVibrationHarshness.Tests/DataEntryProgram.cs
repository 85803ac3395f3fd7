using System;
using System.Diagnostics;
using System.Linq;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Runs a job in a process of its own where this assembly is the entry assembly, as MelnoZa.exe is in the
    /// program, so FeaturesLookup reads the embedded feature set. The first argument names the job; its answer
    /// is printed a line each. (Run in application domains one after another, the jobs now and then ended in a
    /// native fault inside Mono once an earlier domain had been unloaded.)
    /// </summary>
    public static class DataEntryProgram
    {
        public static int Main(string[] args)
        {
            string[] result;
            switch (args[0])
            {
                case "powertrain-editor":
                    result = DataPowertrainEditorTests.EditSaveAndReadBack();
                    break;
                case "powertrain-editor-select":
                    result = DataPowertrainEditorTests.SelectPowertrain();
                    break;
                case "xls-database":
                    result = DataVehicleDatabaseTests.LoadUserSpreadsheet();
                    break;
                case "options":
                    result = DataOptionsTests.ChooseSaveAndReadBack();
                    break;
                case "setup-wizard":
                    // h18: the setup wizard's powertrain stages read features too.
                    result = AnalysisWizardTests.RunSetupWizard(args[1] == "advanced");
                    break;
                default:
                    throw new ArgumentException(args[0]);
            }
            Console.WriteLine(string.Join(Environment.NewLine, result));
            return 0;
        }

        /// <summary>Runs <see cref="Main"/> in a process of its own and returns the lines it printed.</summary>
        internal static string[] Run(params string[] args) => Run(_ => { }, args);

        /// <summary>As <see cref="Run(string[])"/>, with the process's start information set up first.</summary>
        internal static string[] Run(Action<ProcessStartInfo> setUp, params string[] args)
        {
            var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + typeof(DataEntryProgram).Assembly.Location + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            setUp(start);
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            }
        }
    }
}
