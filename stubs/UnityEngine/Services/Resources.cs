// Stand-ins for UnityEngine.Resources, TextAsset and AssetBundle, written for this project (not Unity's code).
// Resources answers from the host's registry (UnityStandIn.Host.RegisterResource), then from text files that
// ship with the game: <program folder>/Resources/<path>.<any extension>, loaded as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Load and LoadAll share the registry, keyed by the slash-normalised path without extension
    /// and matched without regard to case. A text file read once is served from the registry
    /// afterwards, and LoadAll adds only files whose key is not in it yet.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            path = Normalize(path);
            if (!registry.TryGetValue(path, out Object asset) || asset == null)
            {
                string dir = Path.GetDirectoryName(Path.Combine(Root, path));
                string file = Directory.Exists(dir) ? Directory.EnumerateFiles(dir).FirstOrDefault(f => IsAsset(f, Path.GetFileName(path))) : null;
                asset = file == null ? null : registry[path] = LoadText(file);
            }
            return asset;
        }

        /// <summary>Every asset of systemTypeInstance at path or below it: registered ones first, then text files.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            List<Object> found = registry.Where(e => (path.Length == 0 || e.Key.Equals(path, StringComparison.OrdinalIgnoreCase) || e.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
                && e.Value != null && systemTypeInstance.IsInstanceOfType(e.Value)).Select(e => e.Value).ToList();
            string dir = Path.Combine(Root, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(f => IsAsset(f, null)).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string key = Normalize(Path.ChangeExtension(Path.GetRelativePath(Root, file), null));
                    if (!registry.ContainsKey(key))
                    {
                        found.Add(registry[key] = LoadText(file));
                    }
                }
            }
            return found.ToArray();
        }

        internal static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

        static bool IsAsset(string file, string name) => !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
            && (name == null || Path.GetFileNameWithoutExtension(file).Equals(name, StringComparison.OrdinalIgnoreCase));

        static TextAsset LoadText(string file) => new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, AssetBundle> registry = new Dictionary<string, AssetBundle>();

        readonly Object[] assets;

        internal AssetBundle(Object[] assets)
        {
            this.assets = assets;
        }

        /// <summary>The bundle the host registered for path, or null.</summary>
        public static AssetBundle LoadFromFile(string path) => registry.TryGetValue(path, out AssetBundle bundle) ? bundle : null;

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        /// <summary>
        /// This stub's body is empty, whereas Unity's Unload frees the bundle and, when
        /// unloadAllLoadedObjects is true, also destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
