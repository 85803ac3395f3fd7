using System;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Runs a job in a second application domain where this assembly is the entry assembly, as MelnoZa.exe
    /// is in the program, so FeaturesLookup reads the embedded feature set. The first argument names the job;
    /// its answer is left in the domain's data under "result" (the spreadsheet job, run as a process of its own,
    /// prints it).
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
                case "xls-database":
                    result = DataVehicleDatabaseTests.LoadUserSpreadsheet();
                    Console.WriteLine(string.Join(Environment.NewLine, result));
                    break;
                case "options":
                    result = DataOptionsTests.ChooseSaveAndReadBack();
                    break;
                case "setup-wizard":
                    // h18: the setup wizard's powertrain stages read features too.
                    result = AnalysisWizardTests.RunSetupWizard();
                    break;
                default:
                    throw new ArgumentException(args[0]);
            }
            AppDomain.CurrentDomain.SetData("result", result);
            return 0;
        }

        /// <summary>Runs <see cref="Main"/> in a fresh application domain and returns its result.</summary>
        internal static string[] Run(params string[] args)
        {
            var domain = AppDomain.CreateDomain("entry", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            });
            try
            {
                domain.ExecuteAssembly(typeof(DataEntryProgram).Assembly.Location, args);
                return (string[])domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
