using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MelnoZa.Tests
{
    /// <summary>
    /// Runs MelnoZa.exe's Main in an AppDomain of its own, with MelnoZa.exe.config and a fresh user
    /// data folder, so that the program is the entry assembly as when it is started from the shell
    /// (its feature set is read from the entry assembly). The test acts on the open windows from
    /// outside the program's UI thread, through Invoke, as a user would through the screen.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        private readonly AppDomain domain;
        private readonly Thread thread;
        private int exitCode = -1;
        private Exception failure;

        public ProgramRun(params string[] args)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "melnoza-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            // LocalApplicationData (the program's user data folder) under Mono.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);

            var folder = AppDomain.CurrentDomain.BaseDirectory;
            domain = AppDomain.CreateDomain("MelnoZa", null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "MelnoZa.exe.config"),
            });
            thread = new Thread(() =>
            {
                try
                {
                    exitCode = domain.ExecuteAssembly(Path.Combine(folder, "MelnoZa.exe"), args);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>The folder the program keeps its preferences, trace and vehicle library in.</summary>
        public string DataFolder { get; }

        public string UserDataFile(string name) => Path.Combine(DataFolder, "MelnoZa", name);

        /// <summary>Waits for the program to end and returns Main's exit code.</summary>
        public int WaitForExit(int seconds = 60)
        {
            Assert(thread.Join(TimeSpan.FromSeconds(seconds)), "MelnoZa did not exit");
            if (failure != null)
                throw new Exception("MelnoZa failed", failure);
            return exitCode;
        }

        /// <summary>
        /// Runs <paramref name="action"/> in the program's AppDomain once a visible form of the
        /// named class is open; it gets the form and returns values the test reads back.
        /// </summary>
        public string[] OnForm(string formClass, Func<Form, string[]> action)
        {
            domain.SetData("formClass", formClass);
            domain.SetData("action", action);
            domain.DoCallBack(OnFormInDomain);
            return (string[])domain.GetData("result");
        }

        private static void OnFormInDomain()
        {
            var domain = AppDomain.CurrentDomain;
            var formClass = (string)domain.GetData("formClass");
            var action = (Func<Form, string[]>)domain.GetData("action");
            var deadline = DateTime.Now.AddSeconds(60);
            Form form = null;
            while (form == null && DateTime.Now < deadline)
            {
                Thread.Sleep(200);
                try
                {
                    form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formClass && f.IsHandleCreated && f.Visible);
                }
                catch (InvalidOperationException)
                {
                    // The collection changed while it was read; look again.
                }
            }
            Assert(form != null, formClass + " was not shown");
            string[] result = null;
            // Without the test thread's execution context (its culture among others), as a click
            // on the screen runs.
            using (ExecutionContext.SuppressFlow())
            {
                form.Invoke(new MethodInvoker(() => result = action(form)));
            }
            domain.SetData("result", result);
        }

        private static void ExitInDomain()
        {
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated);
            if (form != null)
                form.BeginInvoke(new MethodInvoker(Application.Exit));
        }

        /// <summary>The controls of a form, at any depth.</summary>
        public static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                // A run the test could not finish: end the program's message loops so the domain can go.
                try
                {
                    domain.DoCallBack(ExitInDomain);
                    thread.Join(TimeSpan.FromSeconds(20));
                }
                catch (Exception)
                {
                }
            }
            if (!thread.IsAlive)
            {
                try
                {
                    AppDomain.Unload(domain);
                }
                catch (CannotUnloadAppDomainException)
                {
                }
            }
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new Exception(message);
        }
    }
}
