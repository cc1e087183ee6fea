// Host control for the Addressables stand-in (stubs/Addressables), written for this project: not part of Unity.
namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>Registers Addressables content under an address (key) and labels. Cleared by Reset.</summary>
        public static void RegisterAddressable(string key, UnityEngine.Object asset, params string[] labels)
        {
            UnityEngine.AddressableAssets.AddressableContent.Register(key, asset, labels);
        }
    }
}
