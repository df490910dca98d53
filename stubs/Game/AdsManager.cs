// Stand-in for the game's ads service (a video-ad SDK behind AdsManager): no video is ever
// available, and ShowVideo answers on the frame loop that nothing was watched.
using System;
using UnityEngine;
using UnityEngine.Events;

public class AdsManager
{
    public static readonly AdsManager instance = new AdsManager();

    public static readonly UnityEvent<bool> OnAdAvailable = new UnityEvent<bool>();

    public bool IsVideoAvailable
    {
        get { return false; }
    }

    public void ShowVideo(string placement, string reward, Action<bool> callback)
    {
        EngineLoop.Post(() =>
        {
            Debug.Log("[Ads] no video for " + placement + " (" + reward + ")");
            if (callback != null) callback(false);
        });
    }
}
