// Stand-in for PlayFab.ClientModels (PlayFab client SDK): the requests and results of the client
// calls the game makes, with the fields it sets and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels {
    public class EntityKey {
        public string Id;
        public string Type;
    }

    public class EntityTokenResponse {
        public EntityKey Entity;
    }

    public class LoginWithCustomIDRequest {
        public string TitleId;
        public bool? CreateAccount;
        public string CustomId;
    }

    public class LoginWithFacebookRequest {
        public string TitleId;
        public bool? CreateAccount;
        public string AccessToken;
    }

    /// <summary>
    /// Results here derive from no base class; the SDK's derive from PlayFabResultCommon, whose
    /// Request and CustomData the call fills with the request and the customData passed to it.
    /// </summary>
    public class LoginResult {
        public string PlayFabId;
        public EntityTokenResponse EntityToken;
    }

    public class LinkFacebookAccountRequest {
        public string AccessToken;
    }

    public class LinkFacebookAccountResult { }

    public class UnlinkCustomIDRequest {
        public string CustomId;
    }

    public class UnlinkCustomIDResult { }

    public class GetTitleDataRequest { }

    public class GetTitleDataResult {
        public Dictionary<string, string> Data;
    }

    public class ItemInstance {
        public string ItemInstanceId;
        public string ItemId;
        public string DisplayName;
        public int? RemainingUses;
    }

    public class GetUserInventoryRequest { }

    public class GetUserInventoryResult {
        public List<ItemInstance> Inventory;
    }

    public class CatalogItem {
        public string ItemId;
        public string CustomData;
    }

    public class GetCatalogItemsRequest { }

    public class GetCatalogItemsResult {
        public List<CatalogItem> Catalog;
    }

    public class ConsumeItemRequest {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class UserDataRecord {
        public string Value;
    }

    public class UpdateUserDataRequest {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
    }

    public class UpdateUserDataResult { }

    public class GetUserDataRequest {
        public List<string> Keys;
    }

    public class GetUserDataResult {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class GetTimeRequest { }

    public class GetTimeResult {
        public DateTime Time;
    }

    public class GetPlayerSegmentsRequest { }

    public class GetSegmentResult {
        public string Id;
    }

    public class GetPlayerSegmentsResult {
        public List<GetSegmentResult> Segments;
    }

    public class WriteClientPlayerEventRequest {
        public string EventName;
    }

    public class WriteEventResponse {
        public string EventId;
    }

    public class StatisticUpdate {
        public string StatisticName;
        public int Value;
    }

    public class StatisticValue {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult { }

    public class GetPlayerStatisticsRequest { }

    public class GetPlayerStatisticsResult {
        public List<StatisticValue> Statistics;
    }
}
