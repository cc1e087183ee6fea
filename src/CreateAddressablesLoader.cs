using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

/// <summary>
/// Creates one instance of each located asset, one after another, at the scene root.
/// </summary>
public static class CreateAddressablesLoader
{
    public static async Task ByLoadedAddress(IList<IResourceLocation> assetLocations, List<GameObject> createdObjs)
    {
        foreach (var location in assetLocations)
        {
            createdObjs.Add(await Addressables.InstantiateAsync(location).Task);
        }
    }
}
