// Replacement for the community utility PlayerPrefsX: arrays and bools kept in PlayerPrefs. A
// missing key gives an empty array or false.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX {
	static T[] Get<T>(string key) => PlayerPrefs.HasKey(key) ? JsonSerializer.Deserialize<T[]>(PlayerPrefs.GetString(key)) : new T[0];
	static bool Set<T>(string key, T[] values) {
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(values));
		return true;
	}

	public static int[] GetIntArray(string key) => Get<int>(key);
	public static bool SetIntArray(string key, int[] values) => Set(key, values);
	public static string[] GetStringArray(string key) => Get<string>(key);
	public static bool SetStringArray(string key, string[] values) => Set(key, values);
	public static bool[] GetBoolArray(string key) => Get<bool>(key);
	public static bool SetBoolArray(string key, bool[] values) => Set(key, values);
	public static bool GetBool(string key) => PlayerPrefs.GetInt(key) == 1;
	public static bool SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		return true;
	}
}
