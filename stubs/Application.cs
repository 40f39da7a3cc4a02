// Stand-in for the engine's application, asset and saved-settings services (Application,
// Resources, TextAsset, PlayerPrefs): not the engine; just what the scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public enum SystemLanguage { English, Russian, Ukrainian, Belarusian }

public static class Application
{
    public static bool isPlaying { get { return true; } }
    /// <summary>
    /// This is always English here, whereas Unity reports the device's language.
    /// </summary>
    public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

    // The folder PersistentData beside the running program, made on first use.
    public static string persistentDataPath
    {
        get
        {
            var path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
            // Unity gives a per-platform user data folder; this stub creates PersistentData beside
            // the program instead.
            Directory.CreateDirectory(path);
            return path;
        }
    }

    // Takes effect at the end of the frame.
    public static void Quit() { Host.QuitPending = true; }
    public static void LoadLevel(string name) { Host.PendingScene = name; }
}

public class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }
    public string text { get; private set; }
}

public static class Resources
{
    // Registered assets; a TextAsset may also come from Resources/<path>.txt beside the program.
    public static T Load<T>(string path) where T : Object
    {
        Object asset;
        if (Host.Assets.TryGetValue(path, out asset)) return As<T>(asset);
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
        if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        return null;
    }

    // Every registered asset under the folder.
    public static T[] LoadAll<T>(string folder) where T : Object
    {
        // This stub lists only assets registered in Host.Assets, whereas Unity loads every asset
        // under that Resources folder.
        var prefix = folder.TrimEnd('/');
        if (prefix.Length > 0) prefix += "/";
        var found = new List<T>();
        foreach (var pair in Host.Assets)
        {
            var asset = pair.Key.StartsWith(prefix, StringComparison.Ordinal) ? As<T>(pair.Value) : null;
            if (asset != null) found.Add(asset);
        }
        return found.ToArray();
    }

    /// <summary>
    /// This does nothing here, whereas Unity frees unreferenced assets and returns an
    /// AsyncOperation.
    /// </summary>
    public static void UnloadUnusedAssets() { }

    static T As<T>(Object asset) where T : Object
    {
        var go = asset as GameObject;
        if (go != null && typeof(Component).IsAssignableFrom(typeof(T))) return (T)(Object)go.GetComponent(typeof(T));
        return asset as T;
    }
}

// Kept in a file in persistentDataPath, read on first use.
public static class PlayerPrefs
{
    static Dictionary<string, object> _values;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

    static Dictionary<string, object> Values
    {
        get
        {
            if (_values != null) return _values;
            _values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return _values;
            // A line is: kind (i, f or s), key and value, tab-separated and escaped.
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split('\t');
                var text = Uri.UnescapeDataString(parts[2]);
                _values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                    : parts[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
            }
            return _values;
        }
    }

    public static void SetInt(string key, int value) { Values[key] = value; }
    public static void SetFloat(string key, float value) { Values[key] = value; }
    public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
    public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
    public static bool HasKey(string key) { return Values.ContainsKey(key); }

    static T Get<T>(string key, T defaultValue)
    {
        object value;
        return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
    }

    public static void Save()
    {
        var text = new StringBuilder();
        foreach (var pair in Values)
        {
            var kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
            var value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            text.Append(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value) + "\n");
        }
        // This writes a text file, whereas Unity keeps PlayerPrefs in platform-specific storage.
        File.WriteAllText(FilePath, text.ToString());
    }
}
