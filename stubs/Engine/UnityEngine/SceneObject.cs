// Stand-in for a scene's root object as the Unity editor would save it: a name and the component
// types it carries. EngineLoop.LoadScene creates them.
using System;

namespace UnityEngine {
    public sealed class SceneObject {
        public string Name { get; }
        public Type[] Components { get; }
        // Whether the root starts active.
        public bool Active { get; } = true;
        // The object's tag, e.g. "MainCamera" for the camera that Camera.main finds.
        public string Tag { get; set; }

        public SceneObject(string name, params Type[] components) {
            Name = name;
            Components = components ?? new Type[0];
        }
    }
}
