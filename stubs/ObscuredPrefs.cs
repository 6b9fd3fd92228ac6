// Replacement for CodeStage.AntiCheat's ObscuredPrefs: the same calls over PlayerPrefs, with the
// values stored as they are (no encoding).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
	public static class ObscuredPrefs {
		public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) == 1; }
		public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	}
}
