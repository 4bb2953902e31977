/// <summary>
/// A page under one of the main menu's navigation tabs; preloaded with the menu.
/// </summary>
public abstract class MainNavPage : PreloadMonoBehaviour
{
}
