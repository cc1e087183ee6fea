// Stand-in for UnityEngine.LayerMask, written for this project (not Unity's code).
// The layer-name table starts with Unity's built-in layers; the host names the project's own layers with
// UnityStandIn.Host.SetLayerName (the table is project configuration: Host.Reset keeps it).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        /// <summary>The layer index of the name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        internal static void SetName(int layer, string layerName)
        {
            s_Names[layer] = string.IsNullOrEmpty(layerName) ? null : layerName;
        }
    }
}
