// The services a player or friend is known by; the numbers are those that the progress server
// stores (SocialManager's PlayerData.connection).
public enum ConnectionType
{
    FACEBOOK = 1,
    GAMECENTER = 2,
    GOOGLEPLAY = 3,
    KONGREGATE = 4
}
