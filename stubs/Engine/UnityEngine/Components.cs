// Stand-ins for Unity's built-in components the game touches: Camera, Canvas, CanvasGroup,
// Animator, Animation, ParticleSystem, AudioListener. They hold values; nothing is
// drawn, animated or played.
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        private static readonly List<Camera> cameras = new List<Camera>();

        public Camera() { cameras.Add(this); }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main {
            get {
                Camera first = null;
                foreach (Camera c in allCameras) {
                    if (c.go.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public static Camera[] allCameras { get { cameras.RemoveAll(c => c.destroyed); return cameras.FindAll(c => c.isActiveAndEnabled).ToArray(); } }

        public float orthographicSize { get; } = 5f;

        private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        // Orthographic mapping: the camera's position is the screen centre.
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public sealed class Canvas : Behaviour {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    // Holds the parameters set on it.
    public class Animator : Behaviour {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        public void SetBool(int id, bool value) { bools[id] = value; }
    }

    public enum PlayMode { StopAll = 4 }

    // The legacy animation player: a played animation counts as finished at once.
    public sealed class Animation : Behaviour {
        public bool Play() { return true; }
        public bool Play(PlayMode mode) { return true; }
    }

    public sealed class ParticleSystem : Component {
        public void Play() { }
    }

    public sealed class AudioListener : Behaviour {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
