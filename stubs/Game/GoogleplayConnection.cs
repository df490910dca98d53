// Stand-in for the Google Play Games sign-in connection: the service is there, but nobody ever
// signs in; Connect answers on the frame loop that the player is still signed out.
using UnityEngine;

public class GoogleplayConnection : BaseConnection
{
    public override bool IsConnected
    {
        get { return isEnabled; }
    }

    public override bool IsLoggedIn
    {
        get { return false; }
    }

    public override void Connect()
    {
        if (!isEnabled) return;
        EngineLoop.Post(() =>
        {
            Debug.Log("[Google Play] sign-in failed: no Google Play service here");
            OnUpdate();
        });
    }

    public override void Logout()
    {
        OnUpdate();
    }

    public void ShowUI()
    {
        Debug.Log("[Google Play] achievements UI needs a signed-in player");
    }
}
