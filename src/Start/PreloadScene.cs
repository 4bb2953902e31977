/*
 * Build assembles the first scene in code: a PreloadGame object told to load the menu and dialogs
 * levels, with PerformanceSettings beside it, and a loading camera whose LoadingScreen is handed
 * the panel, its touch-blocking collider, the TweenStarter and the camera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first scene: the boot (PreloadGame), the loading screen over everything while the other
/// levels load, and the performance settings.
/// </summary>
public static class PreloadScene
{
	public static void Build()
	{
		GameObject boot = new GameObject("PreloadGame");
		PreloadGame preload = boot.AddComponent<PreloadGame>();
		preload.levelsToLoad = new List<string> { GameStart.MenuLevel, GameStart.DialogsLevel };
		boot.AddComponent<PerformanceSettings>();

		GameObject camera = new GameObject("LoadingCamera");
		Camera loadingCamera = camera.AddComponent<Camera>();
		GameObject panelObject = SceneBuilder.Child(camera, "LoadingPanel");
		UIPanel panel = panelObject.AddComponent<UIPanel>();
		BoxCollider blocker = panelObject.AddComponent<BoxCollider>();
		TweenStarter tweenStarter = panelObject.AddComponent<TweenStarter>();
		SceneBuilder.Sprite(panelObject, "Background", "loading_background");
		SceneBuilder.Label(panelObject, "Loading", "LOADING...");
		// The fade runs from transparent white to white in half a second, and the panel's
		// TweenStarter collects it because it sits on the starter's own object.
		SceneBuilder.Add<TweenColor>(panelObject, t => { t.from = new Color(1f, 1f, 1f, 0f); t.to = Color.white; t.duration = 0.5f; });

		LoadingScreen loadingScreen = camera.AddComponent<LoadingScreen>();
		loadingScreen.tweenStarter = tweenStarter;
		loadingScreen.panel = panel;
		loadingScreen.collider = blocker;
		loadingScreen.loadingCamera = loadingCamera;
	}
}
