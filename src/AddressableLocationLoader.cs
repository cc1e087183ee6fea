using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

/// <summary>
/// Finds the locations of every asset that carries a label.
/// </summary>
public static class AddressableLocationLoader
{
    public static async Task GetAll(string label, IList<IResourceLocation> loadedLocations)
    {
        var unloadedLocations = await Addressables.LoadResourceLocationsAsync(label).Task;

        foreach (var location in unloadedLocations)
        {
            loadedLocations.Add(location);
        }
    }
}
