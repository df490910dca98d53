using System.Collections;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;

/// <summary>
/// The game's start: reads the content (Resources/cookbook) and the local save, or makes a new
/// game from the content, hands both to Collection, starts the social connections and, once they
/// are up, the game. Its loading screen stays until the game continues. The cloud recovery
/// reaches it as DataLoader to replace a running game's data.
/// </summary>
public class Loader : MonoBehaviour
{
    public const string COOKBOOK = "cookbook";

    private static Loader instance;

    public static Loader Instance { get { return instance; } }

    public GameSettings settings;

    [SerializeField]
    private GameObject loadingScreen;

    private void Awake()
    {
        instance = this;
        settings = new GameSettings();
        settings.Load();

        Load(Collection.SaveLoad.LoadGame());
        SocialManager.Init();
    }

    private IEnumerator Start()
    {
        // the game needs the connections that SocialManager collects in its Start
        yield return new WaitUntil(() => SocialManager.instance != null);
        Game.Instance.Begin();
    }

    public static void Hide()
    {
        if (instance != null && instance.loadingScreen != null && instance.loadingScreen.activeSelf)
        {
            instance.loadingScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Makes gameData the game's, or a new game when it is null, on a freshly read cookbook (a
    /// running game's wants have used up theirs).
    /// </summary>
    public void Load(GameData gameData)
    {
        Collection.CookBook = Collection.Factory.CreateCookBook(Resources.Load<TextAsset>(COOKBOOK).text);
        Collection.IsCookBookLoaded = true;

        Collection.IsNewGame = gameData == null;
        if (gameData == null)
        {
            gameData = Collection.Factory.CreateGameData();
        }
        Collection.DoUpgrade = !Collection.IsNewGame && Collection.Factory.NeedsUpgrade(gameData);
        Collection.GameData = gameData;
        Collection.IsGameDataLoaded = true;
    }
}
