// Stand-in for the Unity engine: PlayerPrefs (a file under persistentDataPath) and Resources (files under dataPath/Resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> mapPrefs = new Dictionary<string, object>();
        static string strLoadedFile;

        // Read again whenever persistentDataPath points somewhere else.
        static Dictionary<string, object> prefs()
        {
            string strFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (strFile == strLoadedFile) return mapPrefs;
            strLoadedFile = strFile;
            mapPrefs.Clear();
            if (File.Exists(strFile))
            {
                foreach (string strLine in File.ReadAllLines(strFile))
                {
                    string[] arrParts = strLine.Split('\t');
                    if (arrParts.Length != 3) continue;
                    string strKey = Uri.UnescapeDataString(arrParts[1]), strValue = Uri.UnescapeDataString(arrParts[2]);
                    if (arrParts[0] == "i") mapPrefs[strKey] = int.Parse(strValue);
                    else mapPrefs[strKey] = strValue;
                }
            }
            return mapPrefs;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return prefs().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return prefs().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            prefs()[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            prefs()[key] = value;
            Save();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in prefs())
            {
                sb.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t')
                    .Append(Uri.EscapeDataString(pair.Value.ToString())).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(strLoadedFile, sb.ToString());
        }
    }

    public sealed class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // The file under dataPath/Resources whose name without extension is path.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string strDir = Path.Combine(Path.Combine(Application.dataPath, "Resources"), Path.GetDirectoryName(path));
            if (!Directory.Exists(strDir)) return null;
            foreach (string strFile in Directory.GetFiles(strDir))
            {
                if (Path.GetFileNameWithoutExtension(strFile) == Path.GetFileName(path) && !strFile.EndsWith(".meta"))
                {
                    return loadFile(strFile, systemTypeInstance);
                }
            }
            return null;
        }

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            return File.Exists(assetPath) ? loadFile(assetPath, type) : null;
        }

        // By the type asked for, else by the extension: audio, image, or text.
        static Object loadFile(string strFile, Type type)
        {
            string strExt = Path.GetExtension(strFile).ToLowerInvariant();
            string strName = Path.GetFileNameWithoutExtension(strFile);
            Object asset;
            if (type == typeof(AudioClip) || (!typeof(Texture).IsAssignableFrom(type) && (strExt == ".ogg" || strExt == ".wav" || strExt == ".mp3")))
            {
                asset = new AudioClip(strName);
            }
            else if (typeof(Texture).IsAssignableFrom(type) || strExt == ".png" || strExt == ".jpg")
            {
                asset = Texture2D.fromImage(File.ReadAllBytes(strFile), strName);
            }
            else
            {
                asset = new TextAsset(strName, File.ReadAllBytes(strFile));
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
