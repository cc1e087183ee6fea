// Stand-in for UnityEngine.Vector4, written for this project (not Unity's code). The game only stores it.
namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public override string ToString() => MathFormat.V(x, y, z, w);
    }
}
