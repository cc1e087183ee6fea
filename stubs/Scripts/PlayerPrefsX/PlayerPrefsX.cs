// Stand-in for PlayerPrefsX (the public "ArrayPrefs2" script), written for this project (not that script's code).
// Values go through UnityEngine.PlayerPrefs, so HasKey sees them: bools as ints 1/0, longs as strings, arrays
// as JSON strings. A missing key gives false, 0 or an empty array, never null.
using System.Globalization;
using Newtonsoft.Json;

public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value) => UnityEngine.PlayerPrefs.SetInt(name, value ? 1 : 0);

    public static bool GetBool(string name) => UnityEngine.PlayerPrefs.GetInt(name) == 1;

    public static void SetLong(string key, long value) => UnityEngine.PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));

    public static long GetLong(string key) => long.TryParse(UnityEngine.PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : 0;

    public static void SetIntArray(string key, int[] intArray) => SetArray(key, intArray);

    public static int[] GetIntArray(string key) => GetArray<int>(key);

    public static void SetStringArray(string key, string[] stringArray) => SetArray(key, stringArray);

    public static string[] GetStringArray(string key) => GetArray<string>(key);

    static void SetArray<T>(string key, T[] array) => UnityEngine.PlayerPrefs.SetString(key, JsonConvert.SerializeObject(array ?? new T[0]));

    static T[] GetArray<T>(string key)
    {
        try
        {
            return JsonConvert.DeserializeObject<T[]>(UnityEngine.PlayerPrefs.GetString(key)) ?? new T[0];
        }
        catch (JsonException)
        {
            return new T[0];
        }
    }
}
