// Stand-in for the audio plug-in's global AudioController: accepts the game's sound and music
// calls, plays nothing and writes each to the log.
using UnityEngine;

public static class AudioController {
    public static void Play(string audioId) {
        Debug.Log("[Audio] play " + audioId);
    }

    public static void PlayMusic(string audioId) {
        Debug.Log("[Audio] music " + audioId);
    }

    public static void PlayMusicPlaylist() {
        Debug.Log("[Audio] music playlist");
    }

    public static void Stop(string audioId) {
        Debug.Log("[Audio] stop " + audioId);
    }
}
