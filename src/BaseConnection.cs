using UnityEngine;
using UnityEngine.Events;

// A sign-in or server connection on the SocialManager's object. SocialManager collects them with
// GetComponents and calls Init on each once the game asks it to.
public abstract class BaseConnection : ConnectionBehaviour
{
    public bool isEnabled = true;
    public bool connectOnInit = true;
    public bool hasAchievements;

    [HideInInspector, System.NonSerialized]
    public SocialManager manager;

    // Inside a connection, OnUpdate tells the listeners that its state changed: OnUpdate() or
    // OnUpdate.Invoke(). Outside, this member is out of reach, so OnUpdate names the event that
    // buttons AddListener to.
    protected new UnityAction OnUpdate
    {
        get { return base.OnUpdate.Invoke; }
    }

    public virtual void Init(SocialManager MANAGER)
    {
        manager = MANAGER;
    }

    public abstract bool IsConnected { get; }

    public abstract bool IsLoggedIn { get; }

    public abstract void Connect();

    public abstract void Logout();
}
