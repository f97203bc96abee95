/// <summary>
/// Shared static game state: the current level number, which store screen is showing, a flag, and
/// the scene names passed to LoadLevel.
/// </summary>
public class Constant
{
    public static int CURRENT_LEVEL = 1;
    public static bool fromStoreToGamePlay = false;
    public static Scenes Current_Scene = Scenes.LevelSelect;

    public enum Scenes
    {
        LevelSelect,
        Store,
        BuyCash,
        BuyGold
    }

    public class SceneNames
    {
        public const string Level_Select = "LevelSelect";
        public const string Game_Play = "GamePlay";
    }
}
