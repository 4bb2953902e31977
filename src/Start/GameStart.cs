using UnityEngine;

/// <summary>
/// The start: registers the levels that the boot loads by name, and the Resources the code
/// loads, with the engine; the player then loads the first scene.
/// </summary>
public static class GameStart
{
	public const string FirstScene = "Preload";
	public const string MenuLevel = "MainMenu";
	public const string DialogsLevel = "Dialogs";

	public static void Register()
	{
		Engine.RegisterLevel(FirstScene, PreloadScene.Build);
		Engine.RegisterLevel(MenuLevel, MenuScene.Build);
		Engine.RegisterLevel(DialogsLevel, DialogsScene.Build);
		Engine.RegisterLevel(Game.GameLevel, GameLevelScene.Build);
		GameResources.Register();
	}
}
