// Stand-in for UnityEngine.Canvas, CanvasGroup, Light and UnityEngine.Rendering.SortingGroup, written for this
// project; not Unity's code. Plain stores of what is set.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>Named only in typeof(Light); holds nothing.</summary>
    public sealed class Light : Behaviour
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Present so the namespace exists (three game files import it); holds nothing.</summary>
    public sealed class SortingGroup : Behaviour
    {
    }
}
