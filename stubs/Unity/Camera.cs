// Stand-in for Unity (UnityEngine): a perspective Camera over the Screen's size (no rendering).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in PlayerLoop.Live<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        float Aspect { get { return (float)pixelWidth / pixelHeight; } }
        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        /// <summary>Camera-space point (x right, y up, z forward) at a screen pixel and a depth.</summary>
        Vector3 CameraPoint(Vector3 screen, float depth)
        {
            float nx = screen.x / pixelWidth * 2f - 1f, ny = screen.y / pixelHeight * 2f - 1f;
            return new Vector3(nx * TanHalfFov * Aspect * depth, ny * TanHalfFov * depth, depth);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = transform.position + transform.rotation * CameraPoint(pos, NearClipPlane);
            return new Ray(near, near - transform.position);
        }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * CameraPoint(position, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (p.z == 0f)
                return new Vector3(0.5f, 0.5f, 0f);
            float x = p.x / (p.z * TanHalfFov * Aspect), y = p.y / (p.z * TanHalfFov);
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, p.z);
        }
    }
}
