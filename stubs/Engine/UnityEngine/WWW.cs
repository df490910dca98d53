// Stand-in for UnityEngine.WWW: a GET through UnityWebRequest; a yield instruction that waits until
// the answer arrives on the frame loop.
using UnityEngine.Networking;

namespace UnityEngine {
    public class WWW : CustomYieldInstruction {
        private readonly UnityWebRequest request;

        public WWW(string url) {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public string error { get { return request.error; } }
        public byte[] bytes { get { return isDone ? request.downloadHandler.data : new byte[0]; } }
        public Texture2D texture { get { return DownloadHandlerTexture.GetContent(request); } }
        private bool isDone { get { return request.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }
    }
}
