// Stand-in for the PreviewLabs PlayerPrefs script, not the original: values kept in memory, read from
// one plain file of key=value lines on first use and written to it by Flush.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PreviewLabs {

	public static class PlayerPrefs {
		private static string path = "PlayerPrefs.txt";
		private static Dictionary<string, string> values;

		// Host hook: reads the prefs from this file, as a new launch of the app would.
		public static void Open(string file) {
			path = file;
			values = new Dictionary<string, string>();
			if(File.Exists(path)) {
				foreach(string line in File.ReadAllLines(path)) {
					values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
				}
			}
		}

		// The prefs, read from the file on first use.
		private static Dictionary<string, string> Values {
			get {
				if(values == null) Open(path);
				return values;
			}
		}

		private static string Get(string key) {
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static int GetInt(string key, int defaultValue) {
			string value = Get(key);
			return value == null ? defaultValue : int.Parse(value);
		}

		public static bool GetBool(string key, bool defaultValue) {
			string value = Get(key);
			return value == null ? defaultValue : bool.Parse(value);
		}

		public static void SetInt(string key, int value) {
			Values[key] = value.ToString();
		}

		public static void SetBool(string key, bool value) {
			Values[key] = value.ToString();
		}

		public static void Flush() {
			File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}
}
