// Stand-in for the Addressables package (UnityEngine.AddressableAssets, .ResourceLocators and
// UnityEngine.ResourceManagement.ResourceLocations), written for this project.
// Content is what the host or a test registered with Host.RegisterAddressable(key, asset, labels) (cleared on
// Host.Reset). A key given to a call matches an entry's key or one of its labels; an AssetReference stands for its
// RuntimeKey (the GUID string). Everything is local: download sizes are 0 and there are no catalog updates.
// Every call answers through a handle that finishes on the next frame; a key that matches nothing fails it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityStandIn;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? "";
        }

        public virtual object RuntimeKey => m_AssetGUID ?? "";

        /// <summary>As in Unity, only a GUID-shaped key (e.g. Guid.NewGuid().ToString("N")) is valid.</summary>
        public virtual bool RuntimeKeyIsValid() => Guid.TryParse(RuntimeKey.ToString(), out _);

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
    }

    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            Union = 1,
            Intersection = 2
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
        {
            return Start<IList<IResourceLocation>>(() => AddressableContent.Locate(keys, mode, type));
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            return Start<IList<IResourceLocation>>(() => AddressableContent.Locate(new[] { key }, MergeMode.Union, type));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Start(() => (TObject)(object)AddressableContent.Find(key, typeof(TObject)));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(IResourceLocation location, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return InstantiateAsync((object)location, parent, instantiateInWorldSpace, trackHandle);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Start(() =>
            {
                GameObject prefab = (GameObject)AddressableContent.Find(key, typeof(GameObject));
                GameObject instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                AddressableContent.instances.Add(instance);
                return instance;
            });
        }

        /// <summary>
        /// Does nothing in this stub, unlike Addressables, which lowers the reference count of the
        /// loaded asset and can unload it.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Release((AsyncOperationHandle)handle);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            if (handle.m_Op != null)
            {
                handle.m_Op.valid = false;
            }
        }

        /// <summary>Destroys an instance made by InstantiateAsync; false (nothing done) for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !AddressableContent.instances.Remove(instance))
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            return Start(() => 0L);
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            return Start<object>(() => null);
        }

        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true)
        {
            return Start(() => new List<string>());
        }

        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs = null, bool autoReleaseHandle = true)
        {
            return Start(() => new List<IResourceLocator>());
        }

        static AsyncOperationHandle<T> Start<T>(Func<T> work) => new AsyncOperationHandle<T>(new AsyncOp<T>(work));
    }

    /// <summary>The content registry behind Host.RegisterAddressable.</summary>
    internal static class AddressableContent
    {
        internal sealed class Entry : IResourceLocation
        {
            internal Object asset;
            internal string[] labels;

            public string InternalId { get; internal set; }
            public string PrimaryKey => InternalId;
            public Type ResourceType => asset?.GetType();

            internal bool Matches(string key) => key == InternalId || Array.IndexOf(labels, key) >= 0;

            public override string ToString() => InternalId;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();
        internal static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        static AddressableContent()
        {
            Host.Resetting += () =>
            {
                s_Entries.Clear();
                instances.Clear();
            };
        }

        internal static void Register(string key, Object asset, string[] labels)
        {
            s_Entries.RemoveAll(e => e.InternalId == key);
            s_Entries.Add(new Entry { InternalId = key, asset = asset, labels = labels ?? Array.Empty<string>() });
        }

        static string KeyOf(object key) => (key as AssetReference)?.RuntimeKey?.ToString() ?? key?.ToString();

        internal static IList<IResourceLocation> Locate(IEnumerable keys, Addressables.MergeMode mode, Type type)
        {
            List<IResourceLocation> found = new List<IResourceLocation>();
            List<string> names = new List<string>();
            foreach (object key in keys)
            {
                names.Add(KeyOf(key));
            }
            foreach (Entry entry in s_Entries)
            {
                if (type != null && !type.IsInstanceOfType(entry.asset))
                {
                    continue;
                }
                bool all = names.Count > 0;
                bool any = false;
                foreach (string name in names)
                {
                    bool match = entry.Matches(name);
                    all &= match;
                    any |= match;
                }
                // MergeMode.None acts as Union in this stub, unlike Addressables, where None keeps
                // only the results of the first key.
                if (mode == Addressables.MergeMode.Intersection ? all : any)
                {
                    found.Add(entry);
                }
            }
            return found;
        }

        /// <summary>The asset for an address, label, AssetReference or location; throws (a failed handle) if none fits the type.</summary>
        internal static Object Find(object key, Type type)
        {
            Entry entry = key as Entry;
            if (entry == null)
            {
                string name = KeyOf(key);
                entry = s_Entries.Find(e => e.InternalId == name && type.IsInstanceOfType(e.asset))
                    ?? s_Entries.Find(e => e.Matches(name) && type.IsInstanceOfType(e.asset));
            }
            if (entry == null || !type.IsInstanceOfType(entry.asset))
            {
                throw new Exception("InvalidKeyException: no Addressables content for key '" + KeyOf(key) + "' of type " + type.Name);
            }
            return entry.asset;
        }
    }
}
