/*
 * Checks that FileSavingAndLoading.Load throws on a stream that starts with the length-prefixed
 * string "StarterTest".
 */
using System;
using System.IO;
using Xunit;

namespace BatteryTest.Tests
{
	public class FileSavingAndLoadingTests
	{
		[Fact]
		public void StreamOfAnotherTestIsRefused()
		{
			var stream = new MemoryStream();
			new BinaryWriter(stream).Write("StarterTest");
			stream.Position = 0;

			Assert.ThrowsAny<Exception>(() => FileSavingAndLoading.Load(new BinaryReader(stream)));
		}
	}
}
