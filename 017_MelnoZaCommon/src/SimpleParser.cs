/*
 * Replaces each dictionary key found in a string with its value, one key after another in
 * dictionary order, so later keys also match text inserted by earlier replacements.
 */
using System;
using System.Collections.Generic;

namespace MelnoZa.Common {
	public class SimpleParser {
		private readonly Dictionary<string, string> replacements;

		public SimpleParser(Dictionary<string, string> replacements) {
			this.replacements = replacements;
		}

		public string Parse(string str) {
			// A null input throws here; Replace returns new strings, so the caller's string is
			// never changed.
			var s = (string)str.Clone();
			foreach (var key in replacements.Keys) {
				s = s.Replace(key, replacements[key]);
			}
			return s;
		}
	}
}
