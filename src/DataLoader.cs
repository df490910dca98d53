/// <summary>
/// The Loader under the name the cloud recovery calls it by (DataLoader.Instance.Load(gameData)).
/// </summary>
public class DataLoader : Loader
{
}
