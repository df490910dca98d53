// Stand-in for PlayFab.PlayFabClientAPI (PlayFab client SDK): no server and no network. Accounts,
// players' data, statistics and inventory are kept in JSON files in the folder "playfab" beside
// Application.persistentDataPath; title data is read from TitleData.json there, else from the
// TitleData.json that ships beside this stand-in; the catalog from Catalog.json there (none: empty).
// Every call answers through its callback on the frame loop, as the SDK's answers arrive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab {
    public static class PlayFabClientAPI {
        private class Account {
            public string PlayFabId;
            public string EntityId;
            public string CustomId;
        }

        private class Player {
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
        }

        private static readonly object sync = new object();
        private static Account current;

        public static bool IsClientLoggedIn() { return current != null; }

        /// <summary>
        /// request.TitleId is ignored here; the SDK fills a missing one from its settings and
        /// throws at once if it has none.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("LoginWithCustomID", resultCallback, errorCallback, false, () => {
                if (string.IsNullOrEmpty(request.CustomId)) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "CustomId is required");
                List<Account> accounts = Accounts();
                Account account = accounts.Find(a => a.CustomId == request.CustomId);
                if (account == null) {
                    if (request.CreateAccount != true) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                    account = new Account { PlayFabId = NewId(), EntityId = NewId(), CustomId = request.CustomId };
                    accounts.Add(account);
                    Write("accounts.json", accounts);
                }
                current = account;
                return new LoginResult {
                    PlayFabId = account.PlayFabId,
                    EntityToken = new EntityTokenResponse { Entity = new EntityKey { Id = account.EntityId, Type = "title_player_account" } }
                };
            });
        }

        // No Facebook token can be verified here: Facebook never signs anybody in.
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer<LoginResult>("LoginWithFacebook", resultCallback, errorCallback, false, () => {
                throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            });
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer<LinkFacebookAccountResult>("LinkFacebookAccount", resultCallback, errorCallback, true, () => {
                throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            });
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("UnlinkCustomID", resultCallback, errorCallback, true, () => {
                List<Account> accounts = Accounts();
                Account account = accounts.Find(a => a.PlayFabId == current.PlayFabId);
                if (account == null || account.CustomId == null || (request.CustomId != null && request.CustomId != account.CustomId))
                    throw new PlayFabException(PlayFabErrorCode.AccountNotLinked, "No such custom id is linked");
                account.CustomId = null;
                Write("accounts.json", accounts);
                return new UnlinkCustomIDResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetTitleData", resultCallback, errorCallback, true, () => {
                Dictionary<string, string> data = new Dictionary<string, string>();
                string path = Path.Combine(Root, "TitleData.json");
                if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json");
                if (File.Exists(path)) {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                            data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                        }
                    }
                }
                // the server's day (of GetTime's clock) unless the file pins it
                if (!data.ContainsKey("dailyRewardId")) data["dailyRewardId"] = ((int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays).ToString();
                return new GetTitleDataResult { Data = data };
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetUserInventory", resultCallback, errorCallback, true, () => new GetUserInventoryResult { Inventory = Load().Inventory });
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetCatalogItems", resultCallback, errorCallback, true, () => new GetCatalogItemsResult { Catalog = Read("Catalog.json", new List<CatalogItem>()) });
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("ConsumeItem", resultCallback, errorCallback, true, () => {
                Player player = Load();
                ItemInstance item = player.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
                int uses = item == null ? 0 : item.RemainingUses ?? 1;
                if (item == null || request.ConsumeCount < 1 || uses < request.ConsumeCount)
                    throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "No such item to consume " + request.ConsumeCount + " times");
                uses -= request.ConsumeCount;
                if (uses == 0) player.Inventory.Remove(item); else item.RemainingUses = uses;
                Save(player);
                return new ConsumeItemResult { ItemInstanceId = item.ItemInstanceId, RemainingUses = uses };
            });
        }

        // A key whose value is null is removed, as are KeysToRemove.
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("UpdateUserData", resultCallback, errorCallback, true, () => {
                Player player = Load();
                if (request.Data != null) {
                    foreach (KeyValuePair<string, string> pair in request.Data) {
                        if (pair.Value == null) player.Data.Remove(pair.Key);
                        else player.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
                    }
                }
                if (request.KeysToRemove != null) foreach (string key in request.KeysToRemove) player.Data.Remove(key);
                Save(player);
                return new UpdateUserDataResult();
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetUserData", resultCallback, errorCallback, true, () => {
                Player player = Load();
                Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
                foreach (KeyValuePair<string, UserDataRecord> pair in player.Data)
                    if (request.Keys == null || request.Keys.Contains(pair.Key)) data[pair.Key] = pair.Value;
                return new GetUserDataResult { Data = data };
            });
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetTime", resultCallback, errorCallback, true, () => new GetTimeResult { Time = DateTime.UtcNow });
        }

        // No segment rules are kept here, so a player belongs to none.
        public static void GetPlayerSegments(GetPlayerSegmentsRequest request, Action<GetPlayerSegmentsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetPlayerSegments", resultCallback, errorCallback, true, () => new GetPlayerSegmentsResult { Segments = new List<GetSegmentResult>() });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("WritePlayerEvent", resultCallback, errorCallback, true, () => {
                if (string.IsNullOrEmpty(request.EventName)) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "EventName is required");
                Debug.Log("[PlayFab] player event " + request.EventName);
                return new WriteEventResponse { EventId = NewId() };
            });
        }

        /// <summary>
        /// Each value overwrites the stored one, as a statistic with the Last aggregation does on
        /// the server; one set to Max, Min or Sum combines values there, and no statistic version
        /// is kept here.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("UpdatePlayerStatistics", resultCallback, errorCallback, true, () => {
                Player player = Load();
                if (request.Statistics != null) foreach (StatisticUpdate s in request.Statistics) player.Statistics[s.StatisticName] = s.Value;
                Save(player);
                return new UpdatePlayerStatisticsResult();
            });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) {
            Answer("GetPlayerStatistics", resultCallback, errorCallback, true, () => {
                List<StatisticValue> list = new List<StatisticValue>();
                foreach (KeyValuePair<string, int> pair in Load().Statistics) list.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
                return new GetPlayerStatisticsResult { Statistics = list };
            });
        }

        // Runs the call's work on the frame loop and hands its result or error to the callback.
        private static void Answer<T>(string api, Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, Func<T> work) {
            // A call that needs a login but is made while logged out answers NotAuthenticated
            // through errorCallback on a later frame; the SDK's client calls instead throw a
            // PlayFabException at once, before any request is sent.
            EngineLoop.Post(() => {
                T result = default(T);
                PlayFabError error = null;
                lock (sync) {
                    try {
                        if (needsLogin && current == null) throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                        result = work();
                    } catch (PlayFabException e) {
                        // customData is never used: the SDK hands it back on the result's and the
                        // error's CustomData, and fills the error's HttpCode and HttpStatus from
                        // the server's answer, which errors here leave unset.
                        error = new PlayFabError { ApiEndpoint = "/Client/" + api, Error = e.Code, ErrorMessage = e.Message };
                    } catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException) {
                        error = new PlayFabError { ApiEndpoint = "/Client/" + api, Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = e.Message };
                    }
                }
                if (error != null) {
                    Debug.LogWarning("[PlayFab] " + error.GenerateErrorReport());
                    if (errorCallback != null) errorCallback(error);
                } else {
                    Debug.Log("[PlayFab] " + api + " succeeded");
                    if (resultCallback != null) resultCallback(result);
                }
            });
        }

        private static string Root { get { return Path.Combine(Path.GetDirectoryName(Application.persistentDataPath.TrimEnd('/', '\\')), "playfab"); } }

        private static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); }

        private static List<Account> Accounts() { return Read("accounts.json", new List<Account>()); }

        private static Player Load() { return Read(Path.Combine("players", current.PlayFabId + ".json"), new Player()); }

        private static void Save(Player player) { Write(Path.Combine("players", current.PlayFabId + ".json"), player); }

        private static T Read<T>(string name, T empty) {
            string path = Path.Combine(Root, name);
            return File.Exists(path) ? JsonWrapper.DeserializeObject<T>(File.ReadAllText(path)) : empty;
        }

        private static void Write(string name, object value) {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonWrapper.SerializeObject(value));
        }
    }
}
