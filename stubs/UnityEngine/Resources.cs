// Stand-in for the Unity engine (UnityEngine.Resources): Load<TextAsset>(name) reads Resources/<name>.json or .txt next to the
// game's assembly (the folder of the program, then that of the entry assembly; case-insensitive, as Unity's names are).
// Prefabs (GameObject) are editor assets that are not here: null. Sprites, textures, audio clips, materials and other
// assets are blank placeholders of the asked type, named after the path, the same instance for the same path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly string[] _textExtensions = { ".json", ".txt" };
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        private static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset asset = LoadText(path);
                if (asset != null || systemTypeInstance == typeof(TextAsset))
                {
                    return asset;
                }
            }
            if (!typeof(Object).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract
                || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance)
                || systemTypeInstance.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path.ToLowerInvariant();
            Object placeholder;
            if (!_placeholders.TryGetValue(key, out placeholder) || placeholder == null)
            {
                placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
                placeholder.name = Path.GetFileName(path);
                _placeholders[key] = placeholder;
            }
            return placeholder;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is already complete when it is returned and nothing is unloaded,
            // whereas Unity's operation finishes later, after unloading.
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        private static TextAsset LoadText(string path)
        {
            foreach (string folder in ResourceFolders())
            {
                foreach (string extension in _textExtensions)
                {
                    string file = FindFile(folder, path + extension);
                    if (file != null)
                    {
                        // A new TextAsset is made on every call, whereas Unity hands back the same
                        // loaded asset for the same path.
                        TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                        asset.name = Path.GetFileName(path);
                        return asset;
                    }
                }
            }
            return null;
        }

        private static List<string> ResourceFolders()
        {
            List<string> folders = new List<string>();
            folders.Add(Path.Combine(AppContext.BaseDirectory, "Resources"));
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && !string.IsNullOrEmpty(entry.Location))
            {
                string folder = Path.Combine(Path.GetDirectoryName(entry.Location), "Resources");
                if (!folders.Contains(folder))
                {
                    folders.Add(folder);
                }
            }
            return folders;
        }

        // The file at the relative path under folder, its parts matched without regard to case when no exact match exists.
        private static string FindFile(string folder, string relativePath)
        {
            string exact = Path.Combine(folder, relativePath);
            if (File.Exists(exact))
            {
                return exact;
            }
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string current = folder;
            string[] parts = relativePath.Split('/', '\\');
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string match = null;
                IEnumerable<string> entries = last ? Directory.GetFiles(current) : Directory.GetDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null)
                {
                    return null;
                }
                current = match;
            }
            return current;
        }
    }
}
