// Stand-in for UnityEngine.AssetBundle and Caching. The stand-in's bundle format is a zip of named files:
// an asset is found by its entry name, its file name, or its file name without the extension (case
// ignored, as Unity matches names). A TextAsset is the file's bytes; any other type is a blank
// placeholder (an empty prefab for GameObject and components; another asset is handed to the host with its
// entry name, as Resources does, so the host can fill in what it held).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        AssetBundle() { }

        // Null (and an error in the log) when the data is not a bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var b = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary ?? Array.Empty<byte>()), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                    {
                        using var s = e.Open();
                        var m = new MemoryStream();
                        s.CopyTo(m);
                        b.files[e.FullName] = m.ToArray();
                    }
                return b;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Error while loading AssetBundle: the data is not a bundle");
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));

        string Find(string name)
        {
            if (name == null) return null;
            return files.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? files.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase))
                ?? files.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name) => Find(name) != null;
        public string[] GetAllAssetNames() => files.Keys.ToArray();

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        Object LoadAsset(string name, Type type)
        {
            var key = Find(name);
            if (key == null) return null;
            if (loaded.TryGetValue((key, type), out var hit) && IsAlive(hit)) return hit;
            var short_ = Path.GetFileNameWithoutExtension(key);
            Object o;
            if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(files[key]) { name = short_ };
            else if (type == typeof(GameObject)) o = Engine.PlaceholderPrefab(short_);
            else if (typeof(Component).IsAssignableFrom(type)) o = Engine.PlaceholderPrefab(short_).GetComponent(type);
            else if ((o = type.IsAbstract ? null : Engine.Blank(type, short_)) != null) Engine.AssetMade(key, o);
            return loaded[(key, type)] = o;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));

        // Unity frees what was loaded from the bundle too when asked to.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) DestroyImmediate(o);
            loaded.Clear();
            files.Clear();
            destroyed = true;
        }
    }

    // Loading is done at once here, so the requests are done when made.
    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; isDoneValue = true; }
        public AssetBundle assetBundle { get; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; isDoneValue = true; }
        public Object asset { get; }
    }

    public static class Caching
    {
        public static bool ready => true;
    }
}
