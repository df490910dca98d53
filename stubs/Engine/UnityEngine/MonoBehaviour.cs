// Stand-in for UnityEngine.MonoBehaviour: its coroutines run on EngineLoop's frames.
using System.Collections;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
    }
}
