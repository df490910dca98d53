/*
 * Lists the kinds of entity that a profile can belong to.
 */
using PlayFab.Json;

namespace PlayFab.ClientModels
{
    public enum EntityTypes
    {
        title,
        master_player_account,
        title_player_account,
        character,
        group,
        service
    }
}
