/*
 * Holds two process-wide settings in static fields: a cylinder byte pattern that starts empty and
 * a cylinder count that starts at 4, both stored as given.
 */
using System;

namespace MelnoZa.Common {
	public static class Persistence {
		private static byte[] cylinderPattern = Array.Empty<byte>();
		private static int cylinderCount = 4;

		public static byte[] CylinderPattern {
			get { return cylinderPattern; }
			set { cylinderPattern = value; }
		}

		public static int CylinderCount {
			get { return cylinderCount; }
			set { cylinderCount = value; }
		}
	}
}
