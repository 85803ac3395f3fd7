/*
 * Checks that the open state of the RP1210 library belongs to each Rp1210Library instance and is
 * not shared between them.
 */
using System;
using System.IO;
using RP1210.Exceptions;
using Xunit;

namespace RP1210.Tests
{
    /// <summary>
    /// The vendor library stand-in (stubs/native/rp1210.c), loaded through the kernel32 stand-in.
    /// </summary>
    public class Rp1210LibraryTests
    {
        [Fact]
        public void ClientConnect_OnAnInstanceThatDidNotOpenTheLibrary_ThrowsLibraryNotOpen()
        {
            using (var opened = new Rp1210Library())
            using (var other = new Rp1210Library())
            {
                opened.OpenLibrary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rp1210", "SIMJ1939.dll"));

                // The second instance never called OpenLibrary, so its ClientConnect is refused
                // even though the first instance has opened the same library file.
                Assert.Throws<LibraryNotOpenException>(() => other.ClientConnect(1, "J1939", 0, 0, 0));
                Assert.False(other.IsOpen);
                Assert.True(opened.IsOpen);
            }
        }
    }
}
