// Stand-in for UnityEngine.Camera, written for this project (not Unity's code).
// Always an orthographic projection: the view is the camera's transform (position and rotation, scale ignored)
// looking along its local +z, half-height orthographicSize, aspect Screen.width / Screen.height, screen pixels
// from (0,0) bottom-left to (Screen.width, Screen.height) top-right. A screen or viewport z is the distance along
// the view from the camera (world z = camera z + z for an unrotated camera).
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        // Unity's default near clip plane, where ScreenPointToRay starts.
        const float NearClipPlane = 0.3f;

        float m_Aspect = -1f;

        static Camera()
        {
            Host.Resetting += () => s_All.Clear();
        }

        public Camera()
        {
            s_All.Add(this);
        }

        /// <summary>The first (oldest) enabled camera on an active GameObject tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                foreach (Camera c in s_All)
                {
                    if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; } = true;

        public float orthographicSize { get; set; } = 5f;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Screen.width / Screen.height unless set.</summary>
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * halfW, (position.y / Screen.height * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = halfH * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / halfW + 1f) * 0.5f * Screen.width, (local.y / halfH + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }

        /// <summary>Starts on the near plane under the screen point and runs along the view direction.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
