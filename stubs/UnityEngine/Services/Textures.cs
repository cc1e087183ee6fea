// Stand-ins for UnityEngine.Texture, Texture2D, RenderTexture (+ its enums) and Font, written for this
// project (not Unity's code). Inert data holders: no pixels are kept.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>No pixels are kept: gives just the JPEG start and end markers.</summary>
        public byte[] EncodeToJPG() => new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
