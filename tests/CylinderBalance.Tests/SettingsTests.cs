using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using MelnoZa.Common;
using MelnoZa.Common.Options;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// The plug-in's settings file (CylinderBalance.data under the local user data folder), written
    /// by SaveSettings when the plug-in closes and read by LoadSettings when it is created.
    /// The plug-in's constructor cannot run here (its SignalView, BarGraphView and percentage unit
    /// read hidden values), so the test gives the instance the parts the
    /// constructor would build before LoadSettings: the cylinder selector, the options form and the
    /// min/max recorder.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), "cylinderbalance-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public SettingsTests()
        {
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            TestOptions.Register();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Directory.Delete(dataHome, true);
        }

        private static CylinderBalance CreatePlugin()
        {
            var plugin = (CylinderBalance)FormatterServices.GetUninitializedObject(typeof(CylinderBalance));
            GC.SuppressFinalize(plugin);
            Set(plugin, "_cylinderSelector", new CylinderSelector());
            Set(plugin, "_cylOptionsForm", new OptionsForm("Cylinder Balance Options", new Option[] { new BoolOption("Show startup screen", true) }));
            Set(plugin, "_minMax", new MinMaxRecorder());
            // While streaming, OnOption stops after rebuilding the analysis engines.
            Set(plugin, "_isStreaming", true);
            return plugin;
        }

        private static void Set(object target, string field, object value)
        {
            typeof(CylinderBalance).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return typeof(CylinderBalance).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static void Call(object target, string method)
        {
            try
            {
                typeof(CylinderBalance).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void TriggerTypeIsRestoredFromTheSettings()
        {
            var saving = CreatePlugin();
            Set(saving, "_triggerType", TriggerTypes.InductiveClamp);
            Set(saving, "_showSetupPanelOnStart", false);
            Call(saving, "SaveSettings");

            var loading = CreatePlugin();
            Call(loading, "LoadSettings");

            Assert.Equal(TriggerTypes.InductiveClamp, Get(loading, "_triggerType"));
            Assert.Equal(false, Get(loading, "_showSetupPanelOnStart"));
        }
    }
}
