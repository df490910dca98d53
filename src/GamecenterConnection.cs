/*
 * A Game Center connection whose Init clears isEnabled. As a result, IsConnected reports false,
 * and Connect and AchievementsPush return at their first check. IsLoggedIn always reports false,
 * and Logout does nothing. Init also guards against a second call on the same instance, and its
 * table maps internal achievement keys to store ids in a static dictionary.
 */
using DriftwoodIsland;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GamecenterConnection : BaseConnection
{
    /// <summary>
    /// Checked by Connect, which returns while it is set.
    /// </summary>
    bool _authenticating;
    /// <summary>
    /// Static, so every instance shares one table. Dictionary.Add throws on a key that is already
    /// present.
    /// </summary>
    static Dictionary<string, string> storeIds = new Dictionary<string, string>();

    public GamecenterConnection()
    {

    }

    public override void Init(SocialManager MANAGER)
    {
        // A non-null manager means base.Init already ran on this instance, so the call returns
        // before touching any state.
        if (manager != null)
        {
            // Already init
            return;
        }

        base.Init(MANAGER);

        isEnabled = false;
        if (!isEnabled)
        {
            return;
        }

        // Check for connection on init
        if (connectOnInit && !Social.localUser.authenticated)
        {
            Connect();
        }


        storeIds.Add("achievement_hefty_eater_1", "001");
        storeIds.Add("achievement_hefty_eater_2", "002");
        storeIds.Add("achievement_hefty_eater_3", "003");
        storeIds.Add("achievement_logroller_1", "004");
        storeIds.Add("achievement_logroller_2", "005");
        storeIds.Add("achievement_logroller_3", "006");
        storeIds.Add("achievement_tailor_1", "007");
        storeIds.Add("achievement_tailor_2", "008");
        storeIds.Add("achievement_tailor_3", "009");
        storeIds.Add("achievement_chiseler_1", "010");
        storeIds.Add("achievement_chiseler_2", "011");
        storeIds.Add("achievement_chiseler_3", "012");
        storeIds.Add("achievement_gold_digger_1", "013");
        storeIds.Add("achievement_gold_digger_2", "014");
        storeIds.Add("achievement_gold_digger_3", "015");
        storeIds.Add("achievement_miner_1", "016");
        storeIds.Add("achievement_miner_2", "017");
        storeIds.Add("achievement_miner_3", "018");
        storeIds.Add("achievement_brawler_1", "019");
        storeIds.Add("achievement_brawler_2", "020");
        storeIds.Add("achievement_brawler_3", "021");
        storeIds.Add("achievement_adventurer_1", "022");
        storeIds.Add("achievement_adventurer_2", "023");
        storeIds.Add("achievement_adventurer_3", "024");
        storeIds.Add("achievement_architect_1", "025");
        storeIds.Add("achievement_architect_2", "026");
        storeIds.Add("achievement_architect_3", "027");
        storeIds.Add("achievement_taskmaster_1", "028");
        storeIds.Add("achievement_taskmaster_2", "029");
        storeIds.Add("achievement_taskmaster_3", "030");
        storeIds.Add("achievement_part_role_1", "031");
        storeIds.Add("achievement_part_role_2", "032");
        storeIds.Add("achievement_part_role_3", "033");
        storeIds.Add("achievement_chum_1", "034");
        storeIds.Add("achievement_chum_2", "035");
        storeIds.Add("achievement_chum_3", "036");
        storeIds.Add("achievement_toolsmith_1", "037");
        storeIds.Add("achievement_toolsmith_2", "038");
        storeIds.Add("achievement_toolsmith_3", "039");
        storeIds.Add("achievement_healer_1", "040");
        storeIds.Add("achievement_healer_2", "041");
        storeIds.Add("achievement_healer_3", "042");
        storeIds.Add("achievement_consumer_1", "043");
        storeIds.Add("achievement_consumer_2", "044");
        storeIds.Add("achievement_consumer_3", "045");
        storeIds.Add("achievement_developer_1", "046");
        storeIds.Add("achievement_developer_2", "047");
        storeIds.Add("achievement_developer_3", "048");
        storeIds.Add("achievement_hunt_1", "049");
        storeIds.Add("achievement_hunt_2", "050");
        storeIds.Add("achievement_hunt_3", "051");
	}

    public void AchievementsPush(List<Achievement> DATA)
    {
        // Requires the enabled flag, achievements support and a logged-in user. IsLoggedIn is
        // false in this class, so the method returns here.
        if (!isEnabled || !hasAchievements || !IsLoggedIn)
        {
            return;
        }

	}

	/*
     * Is Connected
     */
	
	public override bool IsConnected
    {
        get
        {
            return isEnabled;
        }
    }

    /*
     * Is Logged in
     */

	public override bool IsLoggedIn
    {
        get
        {
            // A constant: this connection never reports a logged-in user.
            return false;
        }
    }

    /*
     * Connect Methods
     */

    public override void Connect()
    {
        if (!isEnabled)
        {
            return;
        }

        // A sign-in already in progress stops a second Connect call.
        if (_authenticating)
        {
            return;
        }

    }

    public override void Logout()
    {
        
    }
}
