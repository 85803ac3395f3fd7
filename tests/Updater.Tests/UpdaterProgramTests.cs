using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Updater.Tests
{
    public class UpdaterProgramTests
    {
        private static string MakePackage(string folder, string name, string marker)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "#!/bin/sh\necho \"$0\" >> \"" + marker + "\"\n");
            using (var chmod = Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }))
                chmod.WaitForExit();
            return path;
        }

        /// <summary>
        /// Updater.exe /update&lt;package&gt; /update&lt;package&gt; /restart&lt;program&gt;: the progress form
        /// installs each package in order, logs each one, closes itself and then restarts the program.
        /// </summary>
        [Fact]
        // (The updater splits its arguments at "/update" and "/restart", so no path here holds those.)
        public void InstallsEachPackageInOrderThenRestarts()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var marker = Path.Combine(folder, "installed.txt");
            var first = MakePackage(folder, "first.sh", marker);
            var second = MakePackage(folder, "second.sh", marker);
            var restart = MakePackage(folder, "relaunch.sh", Path.Combine(folder, "restarted.txt"));

            var updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe");
            var started = DateTime.Now.AddSeconds(-1);
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"/update{1}\" \"/update{2}\" \"/restart{3}\"", updater, first, second, restart))
            {
                UseShellExecute = false,
            };
            using (var process = Process.Start(info))
                Assert.True(process.WaitForExit(60000), "Updater.exe did not close");

            Assert.Equal(new[] { first, second }, File.ReadAllLines(marker));
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "restarted.txt")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(restart, File.ReadAllText(Path.Combine(folder, "restarted.txt")).Trim());

            var log = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).GetFiles("update-*.log")
                .Where(f => f.LastWriteTime >= started).OrderBy(f => f.LastWriteTime).Last();
            var text = File.ReadAllText(log.FullName);
            Assert.Contains("Installed " + first + ", exit code 0", text);
            Assert.Contains("Installed " + second + ", exit code 0", text);
            Assert.Contains("Restarting@" + restart, text);
        }
    }
}
