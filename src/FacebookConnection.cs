/*
 * Connects the Facebook SDK to the social manager and forwards the resulting login state to the
 * Playfab connection. Init starts the SDK, and OnFacebookInit decides the next step: a logged-in
 * user goes through OnLogin, and anyone else is handed straight to ConnectPlayfab. OnLogin stores
 * the user's Facebook id on the manager's player record, saves progress, and asks the Graph API
 * for friends who use the app. OnFacebookFriends merges those friends into the manager's friend
 * list and reloads progress. Connect and OnFacebookInit set _lock, and OnLogin, Logout and
 * OnFacebookInit's logged-out paths clear it; while it is set, OnFacebookInit returns at once.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;
using System;
using DriftwoodIsland.Data;

public class FacebookConnection : BaseConnection
{
    // Flag to make sure we are already doing stuff
    bool _lock;

    public FacebookConnection() { }

    /// <summary>
    /// Returns when disabled. Otherwise OnFacebookInit runs either as the SDK's init callback or
    /// directly when the SDK is already up, so both cases take the same path; OnHideUnity is
    /// registered as the SDK's hide callback.
    /// </summary>
    public override void Init(SocialManager MANAGER)
    {
        base.Init(MANAGER);
        if (!isEnabled) return;

        if (FB.IsInitialized == false)
        {
            FB.Init(OnFacebookInit, OnHideUnity);
        }
        else
        {
            OnFacebookInit();
        }
    }

    public void OnFacebookInit()
    {
        // A second init callback arriving while a login is being handled is ignored here.
        if (_lock) return;
        _lock = true;

        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            if (FB.IsLoggedIn)
            {
                // The result argument is null because OnLogin only reads the SDK's current state,
                // never the result it is passed.
                OnLogin(null);
            }
            else
            {
                ConnectPlayfab(IsLoggedIn);
                _lock = false;
            }
        }
        else
        {
            ConnectPlayfab(IsLoggedIn);
            _lock = false;
        }

        OnUpdate();
    }

    /// <summary>
    /// Runs on pause changes and logs a new app activation on resume, but only once the SDK has
    /// been initialized.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// With a registered, idle Playfab connection, the login state is passed on. If that connection
    /// is already connecting, the call does nothing and the state is not queued. With no connection
    /// yet, a coroutine waits for one and then re-enters this method, so the connecting check still
    /// applies after the wait.
    /// </summary>
    void ConnectPlayfab(bool isLoggedIn)
    {
        PlayfabConnection connection = SocialManager.GetConnection<PlayfabConnection>();
        if (connection != null)
        {
            if (connection.IsConnecting == false)
            {
                connection.ConnectWithFB(isLoggedIn);
            }
            else
            {
                // Already trying to connect! Must wait!
            }
        }
        else
        {
            Debug.Log("Waiting to connect with playfab");
            StartCoroutine(WaitUntilPlayfabConnectionIsReady(isLoggedIn));
        }
    }

    IEnumerator WaitUntilPlayfabConnectionIsReady(bool isLoggedIn)
    {
        // WaitUntil re-evaluates the lookup every frame until the connection is registered.
        yield return new WaitUntil(() =>
        {
            return SocialManager.GetConnection<PlayfabConnection>() != null;
        });

        Debug.Log("We have playfab connection");
        ConnectPlayfab(isLoggedIn);
    }

    /// <summary>
    /// Called by the SDK when its UI hides or shows the game. A time scale of 0 freezes time-scaled
    /// updates until the game is shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public string UserId
    {
        get
        {
            // Null unless the user is logged in and the current token carries a non-empty user id.
            return FB.IsLoggedIn && AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId) ? AccessToken.CurrentAccessToken.UserId : null;
        }
    }

    public void InviteFriends()
    {
        // The analytics event is sent before the dialog opens, so it is counted even if the player
        // cancels.
        AnalyticsManager.SendEvent("social_event",new Dictionary<string, object>() {
            {"context", "FB invite friends" }
        });

        FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;
        FB.AppRequest("Add me for bees!", null, null, null, null, null, null, OnAppRequestCallback);
    }

    /// <summary>
    /// The request result is not inspected.
    /// </summary>
    void OnAppRequestCallback(IAppRequestResult result)
    {
    }

    /*
     * Is Connected
     */

    public override bool IsConnected
    {
        get
        {
            // Requires both the enabled flag and an initialized SDK; IsLoggedIn builds on this
            // check.
            return isEnabled && FB.IsInitialized;
        }
    }

    /*
     * Is Logged in
     */

    public override bool IsLoggedIn
    {
        get
        {
            return IsConnected && FB.IsLoggedIn;
        }
    }

    public void RefreshAccessToken(Action<IAccessTokenRefreshResult> callback = null)
    {
        if (!IsLoggedIn)
        {
            return;
        }

        // When the user is not logged in or Hourglass.CanCheck is false, no refresh happens and
        // the callback is never invoked.
        if (Hourglass.CanCheck)
        {
            FB.Mobile.RefreshCurrentAccessToken(delegate (IAccessTokenRefreshResult result)
            {
                // OnUpdate runs before the caller's callback, so the callback sees the refreshed
                // state.
                OnUpdate();
                if (callback != null)
                {
                    callback(result);
                }
            });
        }
    }

    /*
     * Connect Methods
     */

    public override void Connect()
    {
        if (!isEnabled || !FB.IsInitialized)
        {
            return;
        }

        // Setting the lock here makes a late init callback return at once instead of starting a
        // second login flow.
        _lock = true;

        if (FB.IsLoggedIn)
        {
            OnLogin(null);
        }
        else
        {
            // OnLogin is the callback on success, cancel and error alike, and it branches on
            // IsLoggedIn rather than on the result.
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, OnLogin);
        }
    }

    public override void Logout()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }

        // The lock is released before Playfab is told the new state, which after FB.LogOut is
        // logged out.
        _lock = false;

        ConnectPlayfab(FB.IsLoggedIn);

        OnUpdate();
    }

    /// <summary>
    /// Order matters: refresh state, release the lock, then update Playfab. The rest only runs for
    /// a logged-in user, and the friend request goes out before the token checks, so friends still
    /// load when the id cannot be stored.
    /// </summary>
    void OnLogin(ILoginResult result)
    {
        OnUpdate();
        _lock = false;

        ConnectPlayfab(IsLoggedIn);

        if (!IsLoggedIn)
        {
            return;
        }

        LoadFacebookFriends();

        if (AccessToken.CurrentAccessToken == null)
        {
            Debug.LogWarning("No access token");
            return;
        }

        if (AccessToken.CurrentAccessToken.UserId == null)
        {
            Debug.LogWarning("No userId");
            return;
        }

        manager.me.facebookId = AccessToken.CurrentAccessToken.UserId;

        manager.SaveProgress();
    }

    /*
     * Load Friends
     */

    void LoadFacebookFriends()
    {
        if (!FB.IsInitialized || !FB.IsLoggedIn)
        {
            return;
        }

        // Load Users
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // https://developers.facebook.com/docs/graph-api/reference/app/?locale=pt_BR
        parameters.Add("fields", "context.fields(friends_using_app.limit(10){name,picture})");

        // Queries the app's own Graph node for at most 10 friends using the app, with name and
        // picture; the reply goes to OnFacebookFriends.
        FB.API("/" + FB.AppId, HttpMethod.GET, OnFacebookFriends, parameters);
    }

    /// <summary>
    /// Walks context, then friends_using_app, then data, and returns quietly with no reload if any
    /// level is missing. For example, a single entry with id "1", name "A", and picture.data
    /// holding is_silhouette false and url "u" yields friend "1" named "A" with image "u".
    /// </summary>
    void OnFacebookFriends(IGraphResult result)
    {
        if (result == null || result.Cancelled ||
                 !string.IsNullOrEmpty(result.Error) ||
                 string.IsNullOrEmpty(result.RawResult))
        {
            // Something went wrong!
            return;
        }

        Dictionary<string, object> context = null;
        Dictionary<string, object> friends = null;
        List<object> data = null;

        if (result.ResultDictionary == null ||
            !result.ResultDictionary.TryGetValue("context", out context))
        {
            return;
        }

        if (context == null ||
            !context.TryGetValue("friends_using_app", out friends))
        {
            return;
        }

        if (friends == null ||
            !friends.TryGetValue("data", out data))
        {
            return;
        }

        if (data == null || data.Count == 0)
        {
            return;
        }

        try
        {
            // Each element is cast to a dictionary. A non-dictionary element throws, the catch
            // below ends the loop, and progress is not reloaded.
            foreach (Dictionary<string, object> userData in data)
            {
                if (userData == null)
                {
                    continue;
                }

                string fid = null;
                if (!userData.TryGetValue("id", out fid))
                {
                    continue;
                }

                // An existing friend is reused, so repeated loads update entries instead of adding
                // duplicates.
                FriendConnection user = manager.GetFriend(ConnectionType.FACEBOOK, fid);
                if (user == null)
                {
                    user = new FriendConnection { connection = ConnectionType.FACEBOOK, connectionId = fid };
                    manager.AddFriend(user);
                }

                // Name
                if (!userData.TryGetValue("name", out user.name))
                {
                    user.name = string.Empty;
                }

                // The URL is cleared on every pass, so a silhouette or missing picture also
                // removes an image from an earlier load.
                user.imageUrl = null;

                Dictionary<string, object> pictureData, picture;
                bool isSilhouette;

                if (userData.TryGetValue("picture", out pictureData) &&
                    pictureData != null &&
                    pictureData.TryGetValue("data", out picture) &&
                    picture != null &&
                    picture.TryGetValue("is_silhouette", out isSilhouette) &&
                    !isSilhouette &&
                    picture.TryGetValue("url", out user.imageUrl))
                {
                    if (string.IsNullOrEmpty(user.imageUrl))
                    {
                        user.imageUrl = null;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Fabric.Crashlytics.Crashlytics.Log("Error in FacebookConnection: " + e.StackTrace);
            return;
        }

        // Runs only after every entry has been merged without an exception.
        manager.LoadProgress();
    }
}
