using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class MyConnections {
    public string facebookId;
    public string gamecenterId;
    public string googleplayId;
    public string kongregateId;
}

public class SocialEvent : UnityEvent<FriendConnection> {

}

public class SocialManager : MonoBehaviour {
    public static SocialManager instance;

    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private string apiUrl = "https://progress.example/api.php";

    [HideInInspector]
    public List<FriendConnection> friends = new List<FriendConnection>();
    [HideInInspector]
    public MyConnections me = new MyConnections();

    private List<BaseConnection> connections = new List<BaseConnection>();

    [HideInInspector]
    public SocialEvent onFriendsUpdate = new SocialEvent();
    [HideInInspector]
    public SocialEvent onImageLoad = new SocialEvent();

    IEnumerator coSave = null;
    IEnumerator coLoad = null;

    public void LoadImage(FriendConnection friendConnection) {
        if(friendConnection == null) return;

        friendConnection.image = null;
        var cachedPath = Path.Combine(Application.temporaryCachePath, friendConnection.connectionId);
        Debug.Log(cachedPath);
        var reload = true;

        if(File.Exists(cachedPath))
        {
            var fileTime = File.GetLastWriteTimeUtc(cachedPath);
            var curTime = DateTime.UtcNow;
            var cachedHours = curTime.Subtract(fileTime).TotalHours;

            if(cachedHours <= 300) {
                reload = false;
            }
        }

        if(!reload && File.Exists(cachedPath)) {
            var cachedImage = new Texture2D(32, 32);

            try {
                var data = File.ReadAllBytes(cachedPath);
                cachedImage.LoadImage(data);
            } catch {
                cachedImage = null;
            }

            if(cachedImage != null) {
                friendConnection.image = cachedImage;
                onImageLoad.Invoke(friendConnection);
                return;
            }
        }

        if(friendConnection.imageUrl == null) {
            friendConnection.image = null;
            onImageLoad.Invoke(friendConnection);
            return;
        }

        var gettingRequest = UnityWebRequestTexture.GetTexture(friendConnection.imageUrl);
        gettingRequest.disposeDownloadHandlerOnDispose = true;
        var req = gettingRequest.SendWebRequest();
        req.completed += (AsyncOperation asyncOp) => {
            if(string.IsNullOrEmpty(req.webRequest.error) && req.isDone && req.webRequest.downloadedBytes > 0) {
                var bin = req.webRequest.downloadHandler.data;
                try {
                    File.WriteAllBytes(cachedPath, bin);
                } catch {}

                var content = DownloadHandlerTexture.GetContent(req.webRequest);
                friendConnection.image = content;
                onImageLoad.Invoke(friendConnection);
            }

            req.webRequest.Dispose();
        };
    }

    private void Start() {
        if(instance != null) {
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        connections.Clear();
        GetComponents<BaseConnection>(connections);
        InitInternal();
    }

    private static bool initRequest = false;

    public static void Init() {
        initRequest = true;
        if(instance != null) {
            instance.InitInternal();
        }
    }

    void InitInternal() {
        if(instance == null || !initRequest) {
            return;
        }

        foreach(var connection in connections) {
            connection.Init(this);
        }
    }

    public static T GetConnection<T>() where T : BaseConnection {
        if(instance == null) {
            return null;
        }

        foreach(var connection in instance.connections) {
            if(connection is T) {
                return (T) connection;
            }
        }

        return null;
    }

    public static List<FriendConnection> GetFriends() {
        return instance.friends;
    }

    public static List<FriendConnection> GetFriends(ConnectionType type) {
        return instance.friends.FindAll((FriendConnection obj) => {
            return obj.connection == type;
        });
    }

    public FriendConnection GetFriend(ConnectionType type, string id) {
        foreach(var f in friends) {
            if(f.connection == type && f.connectionId == id) {
                return f;
            }
        }
        return null;
    }

    public void AddFriend(FriendConnection friend) {
        friends.Add(friend);
    }

    public void SaveProgress() {
        if(coSave != null) return;
        StartCoroutine(coSave = DoSave());
    }

    bool WaitForGameReady() {
        return DriftwoodIsland.Game.IsReady && DriftwoodIsland.Data.Collection.IsGameDataLoaded && !DriftwoodIsland.Game.IsSaving;
    }

    IEnumerator DoSave() {

        #if UNITY_EDITOR
        Debug.Log("Save requested...");
        #endif

        yield return new WaitUntil(WaitForGameReady);

        var lst = new List<string>();

        var locations = DriftwoodIsland.Data.Collection.GetGroup<DriftwoodIsland.Data.Explore>("explore", true);
        if(locations == null || locations.Count == 0) {
            #if UNITY_EDITOR
            Debug.Log("Locations not found");
            #endif
            coSave = null;
            yield break;
        }

        #if UNITY_EDITOR
        Debug.LogFormat("{0} locations found", locations.Count);
        #endif

        foreach(var location in locations) {
            if(location == null) {
                continue;
            }

            if(location.Generated != null) {
                continue;
            }

            if(!location.IsSealed()) {
                lst.Add(location.Id);
            }
        }

        #if UNITY_EDITOR
        Debug.LogFormat("After unlocking filter {0} locations found", lst.Count);
        #endif

        var rd = new RequestData();
        rd.command = "SAVE";
        if(me.facebookId != null) {
            rd.players.Add(new PlayerData { connection = (int) ConnectionType.FACEBOOK, connectionId = me.facebookId, locations = lst.ToArray() });
        }
        if(me.gamecenterId != null) {
            rd.players.Add(new PlayerData { connection = (int) ConnectionType.GAMECENTER, connectionId = me.gamecenterId, locations = lst.ToArray() });
        }
        if(me.googleplayId != null) {
            rd.players.Add(new PlayerData { connection = (int) ConnectionType.GOOGLEPLAY, connectionId = me.googleplayId, locations = lst.ToArray() });
        }
        if(me.kongregateId != null) {
            rd.players.Add(new PlayerData { connection = (int) ConnectionType.KONGREGATE, connectionId = me.kongregateId, locations = lst.ToArray() });
        }

        var form = new Dictionary<string, string>();
        form.Add("data", JsonUtility.ToJson(rd));

        #if UNITY_EDITOR
        Debug.Log(JsonUtility.ToJson(rd, true));
        Debug.Log(apiUrl);
        #endif

        var web = UnityWebRequest.Post(apiUrl, form);
        #if UNITY_EDITOR
        Debug.Log(web.url);
        #endif
        yield return web.SendWebRequest();
        #if UNITY_EDITOR
        Debug.Log(web.downloadHandler.text);
        #endif
        web.Dispose();

        coSave = null;
    }

    public void LoadProgress() {
        if(coLoad != null) return;
        StartCoroutine(coLoad = DoLoad());
    }

    IEnumerator DoLoad() {
        if(friends.Count == 0) {
            coLoad = null;
            yield break;
        }

        var rd = new RequestData();
        rd.command = "LOAD";
        foreach(var friend in friends) {
            if(friend.connection != ConnectionType.FACEBOOK) {
                continue;
            }

            rd.players.Add(new PlayerData { connection = (int) friend.connection, connectionId = friend.connectionId });
        }

        #if UNITY_EDITOR
        Debug.Log(rd.players.Count);
        #endif

        if(rd.players.Count == 0) {
            coLoad = null;
            yield break;
        }

        var form = new Dictionary<string, string>();
        try {
            form.Add("data", JsonUtility.ToJson(rd));
        } catch (Exception e) {
            Debug.LogException(e);
            form = null;
            coLoad = null;
            yield break;
        }

        var web = UnityWebRequest.Post(apiUrl, form);
        yield return web.SendWebRequest();
        #if UNITY_EDITOR
        Debug.Log(""+web.downloadHandler.text);
        #endif

        if(!string.IsNullOrEmpty(web.error)) {
            coLoad = null;
            yield break;
        }

        ResponseData rdata = null;
        try {
            rdata = JsonUtility.FromJson<ResponseData>(web.downloadHandler.text);
        } catch (Exception e) {
            Debug.LogException(e);
            coLoad = null;
            yield break;
        }

        if(rdata != null && rdata.error == 0) {
            foreach(var acc in rdata.players) {
                var friend = GetFriend((ConnectionType) acc.connection, acc.connectionId);
                if(friend == null) {
                    #if UNITY_EDITOR
                    Debug.Log("Friend not found");
                    #endif
                    continue;
                }

                #if UNITY_EDITOR
                Debug.LogFormat("Found friend {0} with {1} locations", friend.name, acc.locations.Length);
                #endif

                friend.locations = (string[]) acc.locations.Clone();
            }
        }
        
        onFriendsUpdate.Invoke(null);
        coLoad = null;
    }
}
