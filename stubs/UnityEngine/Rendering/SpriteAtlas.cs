// Stand-in for UnityEngine.U2D.SpriteAtlas and SpriteAtlasManager, written for this project; not Unity's code.
// An atlas holds the sprites the host gives it (UnityStandIn.Host.CreateSpriteAtlas); GetSprite returns a copy
// named "<name>(Clone)", as Unity's does. Host.RequestAtlas raises atlasRequested.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal readonly List<Sprite> m_Sprites = new List<Sprite>();

        internal SpriteAtlas()
        {
        }

        public Sprite GetSprite(string name)
        {
            Sprite s = m_Sprites.Find(x => x != null && x.name == name);
            return s != null ? Instantiate(s) : null;
        }
    }

    public static class SpriteAtlasManager
    {
        static SpriteAtlasManager()
        {
            Host.Resetting += () => atlasRequested = null;
        }

        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        internal static bool Request(string tag, Action<SpriteAtlas> callback)
        {
            Action<string, Action<SpriteAtlas>> handlers = atlasRequested;
            handlers?.Invoke(tag, callback);
            return handlers != null;
        }
    }
}
