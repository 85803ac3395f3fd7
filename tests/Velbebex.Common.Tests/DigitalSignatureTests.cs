/*
 * Checks that DigitalSignature.IsModuleValid refuses two modules. One is a four-byte file with no
 * signature in a fresh temporary folder, and the other is a name absent from that folder.
 */
using System;
using System.IO;
using Velbebex.Common.Crypto;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class DigitalSignatureTests
    {
        [Fact]
        public void UnsignedAndAbsentModulesAreRefused()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "ps4000a.dll"), new byte[] { 0x4D, 0x5A, 0x90, 0x00 });

            Assert.False(DigitalSignature.IsModuleValid("ps4000a.dll", folder));
            Assert.False(DigitalSignature.IsModuleValid("ps3000.dll", folder));
        }
    }
}
