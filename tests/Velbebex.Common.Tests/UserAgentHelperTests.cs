/*
 * Checks that the user-agent helper makes a GUID identifier once, stores it in the file named by
 * UniqueIdFile, and reads the same one back in later instances. The test subclass supplies the
 * file path, the application name and a fixed device value.
 */
using System;
using System.IO;
using Velbebex.WebServices;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class UserAgentHelperTests
    {
        private class TestAgent : UserAgentHelper<TestAgent>
        {
            private readonly string _file;

            public TestAgent(string file)
            {
                _file = file;
            }

            protected override string UniqueIdFile => _file;

            public override string AppName() => "Test App";

            protected override int LoadDeviceInt() => -1;
        }

        [Fact]
        public void UniqueIdIsMadeOnceAndKeptForLaterInstances()
        {
            // The parent folder has a fresh GUID name, so the file does not exist before the first
            // instance.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UniqueId");

            var first = new TestAgent(file).UniqueId;
            // A second instance over the same file reads the stored identifier rather than making
            // a new one.
            var second = new TestAgent(file).UniqueId;

            Assert.True(Guid.TryParse(first, out _));
            Assert.Equal(first, second);
            // The identifier also appears in the UserAgent string.
            Assert.Contains(first, new TestAgent(file).UserAgent);
        }
    }
}
