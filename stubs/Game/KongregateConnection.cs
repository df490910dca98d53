// Stand-in for the Kongregate sign-in connection, over the Kongregate API stand-in: the user stays
// a guest. Support and privacy pages open through Application.OpenURL.
using KongregateAPI;
using UnityEngine;

public class KongregateConnection : BaseConnection
{
    public override void Init(SocialManager MANAGER)
    {
        base.Init(MANAGER);
        if (!isEnabled) return;
        Kongregate.Initialize();
        OnUpdate();
    }

    public override bool IsConnected
    {
        get { return isEnabled && Kongregate.IsReady; }
    }

    public override bool IsLoggedIn
    {
        get { return IsConnected && !Kongregate.IsGuest; }
    }

    public override void Connect()
    {
        if (!IsConnected) return;
        Kongregate.ShowSignIn(() => OnUpdate());
    }

    public override void Logout()
    {
        OnUpdate();
    }

    public void OpenSupport()
    {
        Application.OpenURL("https://www.kongregate.com/");
    }

    public void OpenPrivacy()
    {
        Application.OpenURL("https://www.kongregate.com/pages/privacy");
    }
}
