/*
 * Runs the test assembly's own entry point in a new application domain, so every call starts with
 * fresh static state, and returns the string that program stored under "result". The domain is
 * unloaded whether the run succeeds or throws.
 */
using System;

namespace MelnoZa.Common.Tests
{
    /// <summary>
    /// Runs <see cref="EntryProgram"/> in a fresh application domain and returns its result.
    /// </summary>
    internal static class EntryDomain
    {
        public static string Run(params string[] args)
        {
            // The new domain reuses this domain's base directory and configuration file, so it
            // resolves the same assemblies and reads the same app settings.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            };
            var domain = AppDomain.CreateDomain("entry", null, setup);
            try
            {
                domain.ExecuteAssembly(typeof(EntryProgram).Assembly.Location, args);
                // The value is read inside try, so it is fetched before finally unloads the
                // domain; a run that never sets "result" returns null.
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
